/*
 * Guides the player through using a bonus. The game area and unrelated controls are masked, and
 * the player is steered to position 6 before the level prefab resumes. Picking up a power-up
 * pauses the level and shows the bonus button with a blinking highlight. Using the power-up
 * removes every mask and ends the tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BonusTutorialController : TutorialController {

    public FadeSprite GameAreaBlackOut;
    public FadeImage CyferblatMask;
    public FadeImage ShootButtonMask;
    public FadeImage BonusButtonMask;
    public FadeImage NumberLineMask;


    public FadeImage BonusButtonHighlight;
    public Image BonusClickCursor;
    private bool _highlightBonusButton;
    private const int _bonusPosition = 6;

    protected override void OnTutorialStart()
    {
        GameAreaBlackOut.FadeIn();
        Messenger.AddListener<Enums.PowerUpType, Vector3>(Message.PlayerGotPowerUp, OnPlayerGotPowerup);

        // fade in plain masks
        CyferblatMask.FadeIn();
        ShootButtonMask.FadeIn();
        KabinaFadeIn();

        // check if player is on necessary position
        var player = FindObjectOfType<PlayerController>();
        // If the player is elsewhere, the bonus button stays masked and the level prefab resumes
        // only once position 6 is chosen.
        if (player.GetPlayerPosition() != _bonusPosition)
        {
            BonusButtonMask.FadeIn();
            ShowMoveTutorial(_bonusPosition);
            CyferBlat.instance.HighlightNumber(_bonusPosition);
            Messenger.AddListener<int>(Message.PlayerPositionSelected, OnPositionChange);
        }
        else
        {
            LevelPrefabManager.instance.ResumeLevelPrefab();
        }
    }

    void OnPositionChange(int position)
    {
        // Other positions are ignored and the listener stays, so the player may move several times
        // before reaching position 6.
        if (position == _bonusPosition)
        {
            Messenger.RemoveListener<int>(Message.PlayerPositionSelected, OnPositionChange);
            CyferBlat.instance.RemoveHighlightNumber(_bonusPosition);
            LevelPrefabManager.instance.ResumeLevelPrefab();
        }
    }

    void OnPlayerGotPowerup(Enums.PowerUpType unused1, Vector3 unused2)
    {
        // The listener is removed first, so only the first pickup drives the tutorial. The level
        // stays paused while the player learns to use the bonus.
        Messenger.RemoveListener<Enums.PowerUpType, Vector3>(Message.PlayerGotPowerUp, OnPlayerGotPowerup);
        LevelPrefabManager.instance.PauseLevelPrefab();
        WaitForBonusUsage();
    }

    void WaitForBonusUsage()
    {
        BonusClickCursor.gameObject.SetActive(true);
        NumberLineMask.FadeIn();
        // The bonus mask is up only when the player had to move, so it is faded out only in that
        // case.
        if(BonusButtonMask.Visible())
            BonusButtonMask.FadeOut();
        
        _highlightBonusButton = true;
        StartCoroutine("BonusHighlightCoroutine");
        Messenger.AddListener<Enums.PowerUpType>(Message.PlayerUsedPowerUp, OnPowerUpUsed);
    }

    IEnumerator BonusHighlightCoroutine()
    {
        // Each cycle fades the highlight in, then out, taking FadeTime for each. Clearing the flag
        // stops the loop only after the current cycle completes.
        while(_highlightBonusButton)
        {
            BonusButtonHighlight.FadeIn();
            yield return new WaitForSeconds(BonusButtonHighlight.FadeTime);
            BonusButtonHighlight.FadeOut();
            yield return new WaitForSeconds(BonusButtonHighlight.FadeTime);
        }
    }

    void OnPowerUpUsed(Enums.PowerUpType unused)
    {
        // Ends the blink loop; the masks and cursor are then cleared before EndTutorial.
        _highlightBonusButton = false;
        GameAreaBlackOut.FadeOut();
        CyferblatMask.FadeOut();
        ShootButtonMask.FadeOut();
        BonusButtonMask.FadeOut();
        NumberLineMask.FadeOut();
        KabinaFadeOut();
        BonusClickCursor.gameObject.SetActive(false);
        Messenger.RemoveListener<Enums.PowerUpType>(Message.PlayerUsedPowerUp, OnPowerUpUsed);
        EndTutorial();
    }
}
