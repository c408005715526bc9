using UnityEngine;

/// <summary>
/// Common flags for whole project
/// </summary>
public enum Flag
{
    FirstLossInfoShown,
    UserInfoSent,
    CheckPlayedLiveFree,
    Boss1ShipUnlocked,
    UserProgressGet

}
