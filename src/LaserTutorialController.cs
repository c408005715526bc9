/*
 * Runs the laser tutorial. On start it dims the scene and finds the number cube closest to the
 * player. If the player is not at that cube's position, it first shows the move hint and waits for
 * the player to select that position; otherwise it goes straight to waiting for the laser. While
 * waiting, it pulses the laser button highlight and disables the dashboard sliders until
 * PlayerUsedWeapon fires. That event clears the masks and ends the tutorial. The laser is disabled
 * at Start and again after each run until the run counter reaches its limit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LaserTutorialController : TutorialController
{
    public FadeSprite GameAreaBlackOut;
    public FadeImage CyferblatMask;
    public FadeImage ShootButtonMask;
    public FadeImage BonusButtonMask;
    public FadeImage NumberLineMask;
    public FadeImage LaserButtonHighlight;
    public Image LaserClickCursor;

    private NumberCube TargetNumberCube;
    private bool _highlightLaserButton;
    private int _startedLaserTutorials;
    /// <summary>
    /// From the fourth started run on, the laser stays enabled after the tutorial ends.
    /// </summary>
    private int _laserTutorialsInLevel = 4;

    private void Start()
    {
        PlayerController.instance.DisableLaser();
    }

    protected override void OnTutorialStart()
    {
        _startedLaserTutorials++;
        PlayerController.instance.EnableLaser();
        GameAreaBlackOut.FadeIn();
        PlayerController playerController = FindObjectOfType<PlayerController>();

        TargetNumberCube = playerController.transform.GetClosestNumberCube();
        // Positions are compared in the ToKalkuliloPosition space used by the player and the dial
        // highlight.
        if (playerController.GetPlayerPosition() != TargetNumberCube.transform.position.ToKalkuliloPosition())
        {
            CyferblatMask.FadeIn();
            ShootButtonMask.FadeIn();
            BonusButtonMask.FadeIn();
            KabinaFadeIn();
            ShowMoveTutorial(TargetNumberCube.transform.position.ToKalkuliloPosition());
            CyferBlat.instance.HighlightNumber(TargetNumberCube.transform.position.ToKalkuliloPosition());

            // Kept alongside the base class's own selection listener. It is removed only once the
            // player reaches the cube's position.
            Messenger.AddListener<int>(Message.PlayerPositionSelected, OnPositionChange);
        }
        else
        {
            CyferblatMask.FadeIn();
            BonusButtonMask.FadeIn();
            NumberLineMask.FadeIn();
            KabinaFadeIn();
            WaitForLaserUsage();

            // In this branch the player already stands at the target, so the frame is aligned to
            // the current position without forcing.
            FindObjectOfType<VerticalMovementHandlerController>().SetFramePosition(
                playerController.GetPlayerPosition(), force: false);
        }
    }

    private void OnPositionChange(int position)
    {
        if (position == TargetNumberCube.transform.position.ToKalkuliloPosition())
        {
            Messenger.RemoveListener<int>(Message.PlayerPositionSelected, OnPositionChange);
            CyferBlat.instance.RemoveHighlightNumber(TargetNumberCube.transform.position.ToKalkuliloPosition());
            WaitForLaserUsage();
        }
    }

    private IEnumerator LaserHighlightCoroutine()
    {
        // The flag is checked only once per full fade-in and fade-out cycle, so clearing it lets
        // the current cycle finish first.
        while (_highlightLaserButton)
        {
            LaserButtonHighlight.FadeIn();
            yield return new WaitForSeconds(LaserButtonHighlight.FadeTime);
            LaserButtonHighlight.FadeOut();
            yield return new WaitForSeconds(LaserButtonHighlight.FadeTime);
        }
    }

    private void WaitForLaserUsage()
    {
        LaserClickCursor.gameObject.SetActive(true);
        NumberLineMask.FadeIn();

        // Only the move branch faded this mask in. The direct branch skips it, so a mask that was
        // never shown is not faded out.
        if (ShootButtonMask.Visible())
        {
            ShootButtonMask.FadeOut();
        }

        _highlightLaserButton = true;
        StartCoroutine("LaserHighlightCoroutine");
        // Sliders stay disabled so the player cannot move away while the tutorial waits for the
        // laser.
        DashboardController.instance.DisableAllSliderControllers();

        Messenger.AddListener(Message.PlayerUsedWeapon, OnLaserUsed);
    }

    private void OnLaserUsed()
    {
        // Ends the highlight loop at its next check.
        _highlightLaserButton = false;
        Messenger.RemoveListener(Message.PlayerUsedWeapon, OnLaserUsed);
        CyferblatMask.FadeOut();
        BonusButtonMask.FadeOut();
        KabinaFadeOut();
        NumberLineMask.FadeOut();
        GameAreaBlackOut.FadeOut();
        LaserClickCursor.gameObject.SetActive(false);

        DashboardController.instance.EnableAllSliderControllers();
        EndTutorial();

        // Example with 4 per level: runs 1 to 3 disable the laser again, and the fourth leaves it
        // enabled.
        if (_startedLaserTutorials < _laserTutorialsInLevel)
        {
            PlayerController.instance.DisableLaser(); // go back to state before tutorial
        }
    }
}
