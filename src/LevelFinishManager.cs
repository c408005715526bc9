/*
 * Reacts to the level finish: in two named scenes it shows the score board at once; otherwise it
 * flies the player onto a landing point, zooms the camera and shows the score board 1.5 seconds
 * after the finish. For the first two stages it also pauses obstacle plans shortly afterwards, in
 * two waves for stage 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelFinishManager : LevelComponent
{
    protected override void OnLevelFinish()
    {
        Debug.Log(SceneManager.GetActiveScene().name);
        if (SceneManager.GetActiveScene().name == "W01_Lvl11") { FindObjectOfType<InLevelScoreBoard>().ShowLevelScoreBoard(); }
        else
        {
            // Returning here also skips the plan pausing below, unlike the first scene.
            if (SceneManager.GetActiveScene().name == "W02_Lvl11") { FindObjectOfType<InLevelScoreBoard>().ShowLevelScoreBoard(); return; }
            StartCoroutine("LevelFinishCoroutine");
            CameraLevelEndZoom.instance.DelayedZoomOnShip();
        }
        //no more obstacles spawning (portals etc.), less lag after level finish
        if (GameManager.instance.currentStage == 0 || GameManager.instance.currentStage == 1)
        {
            Invoke("DelayedPausePlans", 0.9f);
        }
    }

    IEnumerator LevelFinishCoroutine()
    {
        yield return new WaitForSeconds(0.3f);
        PlayerController player = FindObjectOfType<PlayerController>();

        //fly down to ship body
        Hashtable ht = new Hashtable();
        // Stage 0 lands on the first position; every other stage lands on the second.
        if (GameManager.instance.currentStage == 0)
            ht.Add("position", _w01_playerLandingPosition);
        else
            ht.Add("position", _w02_playerLandingPosition);
        // iTween speed is in units per second, so the flight time depends on how far the player is
        // from the landing point.
        ht.Add("speed", 5f);
        if (GameManager.instance.currentStage == 0)
            ht.Add("easetype", iTween.EaseType.easeInOutSine);
        else
            ht.Add("easetype", iTween.EaseType.easeInOutSine);
        ht.Add("oncompletetarget", this.gameObject);
        ht.Add("oncomplete", "OnLevelEndPlayerMovementEnd");

        iTween.MoveTo(player.gameObject, ht);

        // The score board appears 1.2 s after the flight starts, whether or not the flight has
        // ended.
        yield return new WaitForSeconds(1.2f);
        
        FindObjectOfType<InLevelScoreBoard>().ShowLevelScoreBoard();

        yield return new WaitForEndOfFrame();
    }

    void DelayedPausePlans()
    {
        if(GameManager.instance.currentStage == 0)
        {
            // Plans 5, 6 and 7 are paused 0.9 s after the finish, and plans 3 and 4 a further 0.3
            // s later.
            PlanManager.instance.TogglePausePlans(true, 5);
            PlanManager.instance.TogglePausePlans(true, 6);
            PlanManager.instance.TogglePausePlans(true, 7);

            Invoke("DelayedPauseWavesW01", 0.3f);
        }
        else
        {
            // Stage 1 makes this call without a plan index.
            PlanManager.instance.TogglePausePlans(true);
        }
    }

    void DelayedPauseWavesW01()
    {
        PlanManager.instance.TogglePausePlans(true, 3);
        PlanManager.instance.TogglePausePlans(true, 4);
    }

    void OnLevelEndPlayerMovementEnd()
    {
        PlayerController player = FindObjectOfType<PlayerController>();
        Animator playerAnim = player.GetComponentInChildren<Animator>();
        //slow down anim
        playerAnim.SetTrigger("LevelEnd");

        GameObject levelEnd = GameObject.Find("LevelEnd_anim");

        if (levelEnd != null)
        {
            TriggerableAnimation levelEndAnimation = levelEnd.GetComponent<TriggerableAnimation>();
            levelEndAnimation.BeginAnimation();
            levelEndAnimation.AnimationEnded += OnLevelEndAnimationEnded;
            if (GameManager.instance.currentStage == 0)
                levelEnd.GetComponentsInChildren<Animator>()[1].SetTrigger("dog");
        }
        else
        {
            OnLevelEndAnimationEnded();
        }
    }

    void OnLevelEndAnimationEnded()
    {
    }

    //position
    private Vector3 _w01_playerLandingPosition = new Vector3(12.8f, 4, 0);
    private Vector3 _w02_playerLandingPosition = new Vector3(14.28f, 2.55f, 0);
}
