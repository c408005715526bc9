/*
 * When an endless level is lost, shows the score board with this run's distance and the stored
 * best after a one-second pause. EndlessFinishCoroutine restores normal time scale, then reveals
 * the background, score board and blackout. After another 0.7 s it shows a star if the run equals
 * or beats the record.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EndlessFinishedPanel : LevelComponent
{
    //
    // Public properties
    //

    public Animator EndlessBackgroundAnimator;
    public Text ActualDistanceText;
    public Text BestDistanceText;
    public GameObject StarAnim;
    public FadeSprite GameAreaBlackout;

    //
    // Private properties
    //

    [SerializeField] private RectTransform _scoreBoardPanel;


    protected override void OnLevelLost()
    {
        if (LevelManager.instance.LevelType == Enums.LevelType.Endless)
        {
            StartCoroutine("EndlessFinishCoroutine");
        }
    }

   //
   // Coroutines
   //

    IEnumerator EndlessFinishCoroutine()
    {
        yield return new WaitForSeconds(1.0f);  // delay to help player realize he/she has lost, or "hit" pipe

        EndlessBackgroundAnimator.gameObject.SetActive(true);
        EndlessBackgroundAnimator.SetTrigger("show");

        // Time scale is set back to 1 so the later WaitForSeconds, which runs on scaled time, can
        // complete.
        Time.timeScale = 1.0f;

        _scoreBoardPanel.gameObject.SetActive(true);

        GameAreaBlackout.FadeIn();

        int distance = EndlessManager.instance.GetDistance();
        // The record is read as a float and truncated to whole metres.
        int bestDistance = (int)GameManager.instance.GetEndlessDistanceRecord();

        ActualDistanceText.text = LocalizedString.Get(LocalizationMap.Endless_Distance) + " " + distance.ToString("0") + "m";
        BestDistanceText.text = LocalizedString.Get(LocalizationMap.Endless_Best) + " " + bestDistance.ToString("0") + "m";

        yield return new WaitForSeconds(0.7f);

        // A run that only ties the stored record also gets the star.
        if (distance >= bestDistance)
        {
            StarAnim.SetActive(true);
        }
    }
}
