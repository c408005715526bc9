/*
 * Holds the message names as string constants, grouped by region. Each value is a short uppercase
 * tag, an underscore and a name. Because the constants are const, their strings are copied into
 * calling code at compile time, so changing a value means rebuilding the code that uses it.
 */
using UnityEngine;

public static class Message
{
    #region Game state

    public const string PrepareLevel = "LM_PrepareLevel";
    public const string StartCountdown = "LM_StartCountdown";
    /// <summary>
    /// The value is LM_LevelStart rather than the constant's own name, so a search by string and a
    /// search by constant name find different text.
    /// </summary>
    public const string StartLevel = "LM_LevelStart";
    public const string PauseToggle = "LM_OnPauseToggle";
    public const string LevelLost = "LM_OnLevelLost";
    public const string FinishLevel = "LM_OnLevelFinish";

    #endregion

    #region Player

    public const string PlayerUsedWeapon = "PL_PlayerUsedWeapon";
    public const string PlayerHitTower = "PL_PlayerHitTower";
    public const string PlayerHitTowerExtended = "PL_PlayerHitTowerExtended";
    public const string PlayerHitUpOrDown = "PL_PlayerHitUpOrDown";
    public const string PlayerPassedTower = "PL_PlayerPassedTower";
    public const string PlayerPositionSelected = "PL_PlayerPositionSelected";
    public const string PlayerDiscretePositionSelected = "PL_PlayerDiscretePositionSelected";
    public const string PlayerPositionSelectedByTap = "PL_PlayerPositionSelectedByTap";
    public const string PlayerMoved = "PL_PlayerMoved";
    public const string PlayerAffectedByVerticalSpeedBoost = "PL_PlayerAffectedByVerticalSpeedBoost";
    public const string PlayerPositionChangedByOtherSource = "PL_PlayerPositionChangedByOtherSource";
    public const string PlayerAffectedByHorizontalSpeedBonus = "PL_PlayerAffectedByHorizontalSpeedBonus";

    public const string PlayerGotCoin = "PL_PlayerGotCoin";
    public const string PlayerGotPowerUp = "PL_PlayerGotPowerUp";
    public const string PlayerUsedPowerUp = "PL_PlayerUsedPowerUp";

    public const string PlayerEneteredFormatArea = "PL_PlayerEnteredFormatArea";
    public const string PlayerEnteredPortal = "PL_PlayerEnteredPortal";
    public const string PlayerExitPortal = "PL_PlayerExitPortal";
    public const string PlayerEnteredHyperspace = "PL_PlayerEnteredHyperspace";
    public const string PlayerExitHyperspace = "PL_PlayerExitHyperspace";

    public const string PlayerLostAllLifes = "PL_PlayerLostAllLifes";

    public const string PlayerMovementTypeChanged = "PL_PlayerMovementTypeChanged";

    #endregion

    #region Math task

    /// <summary>
    /// The Math task group reuses the PL_ tag of the Player group instead of having its own tag,
    /// and so does the Input group below.
    /// </summary>
    public const string PlayerSolvedEquation = "PL_PlayerSolvedEquation";

    #endregion

    #region Input

    public const string SliderOnBeginDrag = "PL_SliderOnBeginDrag";
    public const string SliderOnDrag = "PL_SliderOnDrag";

    #endregion

    #region Weapon

    public const string LaserHit = "LS_LaserHit";

    #endregion

    #region Level manager

    /// <summary>
    /// The Level manager group uses SM_, while LM_ belongs to the Game state group.
    /// </summary>
    public const string LevelSpeedChanged = "SM_LevelSpeedChanged";

    #endregion

    #region Enemies

    public const string TowerIsOnClonePosition = "TW_TowerIsOnClonePosition";

    #endregion

    #region Boss Fight

    public const string BossFightBegin = "BF_BossFightBegin";
    /// <summary>
    /// The value is BF_BossGotGit, not the constant's name, so anything that matches the raw string
    /// must use exactly that text.
    /// </summary>
    public const string BossGotHit = "BF_BossGotGit";
    public const string BossDefeated = "BF_BossDefeated";

    #endregion
}
