/*
 * Runs a four-stage movement tutorial. Each stage pauses play, highlights a target height from
 * _tutorialHeights and waits for the player to move there. In stages 1 to 3, reaching the target
 * resumes play until the running coin total reaches that stage's entry in _stageCoinsSum, which
 * advances the stage. In stage 4, reaching the target removes the masks and ends the tutorial. The
 * dashboard handle is enabled only while a target is shown.
 */
using UnityEngine;

public class MovementTutorialController : TutorialController
{
    public FadeSprite GameAreaBlackOut;
    public FadeImage CyferblatMask;
    public FadeImage ShootButtonMask;
    public FadeImage BonusButtonMask;

    private int _coinsGot;
    /// <summary>
    /// Overwritten by SetNewTarget before any comparison uses it.
    /// </summary>
    private int TargetPosition = 8;
    private int _coinStage = 1;
    /// <summary>
    /// Indexed by _coinStage - 1. The four entries match the stage limit of 4.
    /// </summary>
    public int[] _tutorialHeights = new int[] { 2, 5, 8, 6 };
    /// <summary>
    /// Totals are cumulative: stage 1 ends at 3 coins, stage 2 at 5, stage 3 at 8.
    /// </summary>
    public int[] _stageCoinsSum = new int[] { 3, 5, 8, 10 };

    private void Start()
    {
        DashboardController.instance.DisableHandle();
    }

    protected override void OnTutorialStart()
    {
        Messenger.AddListener<int>(Message.PlayerPositionSelected, OnPositionChange);
        Messenger.AddListener<int, Enums.CoinType>(Message.PlayerGotCoin, OnGotCoin);

        DashboardController.instance.EnableHandle();
        SetNewTarget();

        GameAreaBlackOut.FadeIn();
        CyferblatMask.FadeIn();
        ShootButtonMask.FadeIn();
        BonusButtonMask.FadeIn();
        KabinaFadeIn();
    }

    private void SetNewTarget()
    {
        LevelPrefabManager.instance.PauseLevelPrefab();
        PlanManager.instance.TogglePausePlans(true);
        int newTargetPosition = _tutorialHeights[_coinStage - 1];

        SetStage(_coinStage.ToString());
        TargetPosition = newTargetPosition;
        ShowMoveTutorial(TargetPosition);
        CyferBlat.instance.HighlightNumber(TargetPosition);

        // If the player already stands at the target, no selection event will arrive, so the stage
        // completes now and the hint started just above is stopped.
        if (FindObjectOfType<PlayerController>().GetPlayerPosition() == newTargetPosition)
        {
            OnPositionChange(newTargetPosition); 
            FrameGhost.StopAnimation();
        }
    }

    private void OnPositionChange(int position)
    {
        if (position == TargetPosition)
        {
            CyferBlat.instance.RemoveHighlightNumber(TargetPosition);

            // Stages 1 to 3 resume play so coins can be collected; stage 4 finishes the tutorial
            // instead.
            if (_coinStage < 4)
            {
                LevelPrefabManager.instance.ResumeLevelPrefab();
                PlanManager.instance.TogglePausePlans(false);
                DashboardController.instance.DisableHandle();
            }
            else
            {
                Messenger.RemoveListener<int>(Message.PlayerPositionSelected, OnPositionChange);
                GameAreaBlackOut.FadeOut();
                CyferblatMask.FadeOut();
                ShootButtonMask.FadeOut();
                BonusButtonMask.FadeOut();
                KabinaFadeOut();
                EndTutorial();
            } 
        }
    }

    private void OnGotCoin(int unused1, Enums.CoinType unused2)
    {
        _coinsGot++;
        // The _coinStage < 4 check keeps the index within the arrays. After the last stage,
        // further coins only raise the counter.
        if (_coinStage < 4 && _coinsGot >= _stageCoinsSum[_coinStage - 1])
        {
            DashboardController.instance.EnableHandle();
            _coinStage++;
            SetNewTarget();
        }
    }
}
