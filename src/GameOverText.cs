/*
 * Handles the loss of a non-endless level. On the first loss ever, it swaps in a one-time info
 * panel and records the flag. One second later it shows the game-over background, fades in the
 * blackout and freezes time.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverText : LevelComponent
{
    //
    // Public properties
    //

    public FadeSprite GameAreaBlackout;
    public Animator GameOverBackgroundPanel;

    public RectTransform FirstGameOverPanel;    // zobrazuje sa iba prvykrat
    public RectTransform GameOverPanel;

    //
    // Protected methods
    //

    protected override void OnLevelLost()
    {
        if (LevelManager.instance.LevelType != Enums.LevelType.Endless)
        {
            if (!Flags.Check(Flag.FirstLossInfoShown))     // checks if first loss info was shown already
            {
                FirstGameOverPanel.gameObject.SetActive(true);
                GameOverPanel.gameObject.SetActive(false);
                Flags.Set(Flag.FirstLossInfoShown, true);
            }

            // The Invoke delay runs on scaled time, so it fires before the freeze that it applies.
            Invoke("DelayedLevelLostInfo", 1.0f);
        }
    }

    //
    // Private methods
    //

    void DelayedLevelLostInfo()
    {
        GameOverBackgroundPanel.gameObject.SetActive(true);
        GameOverBackgroundPanel.SetTrigger("show");
        GameAreaBlackout.FadeIn();
        // A time scale of 0 pauses gameplay behind the panel; both score boards in this document
        // set it back to 1 when shown.
        Time.timeScale = 0.0f;
    }

}
