/// <summary>
/// String constants that must match tag names in the Unity project's tag list exactly, including
/// case, since tag comparisons are plain string matches. Declaring a constant here does not create
/// the tag, and comparing against an undefined one makes CompareTag report an error. Untagged is
/// Unity's built-in default tag.
/// </summary>
public class Tag
{
    public const string Player = "Player";
    public const string Laser = "Laser";
    public const string NumberCube = "NumberCube";
    public const string TowerRock = "TowerRock";
    public const string TowerPassedTrigger = "TowerPassedTrigger";
    public const string VerticalSpeedBoost = "VerticalSpeedBoost";
    public const string Portal = "Portal";
    public const string TurretProjectile = "TurretProjectile";
    public const string BossLaser = "BossLaser";
    public const string Obstacle = "Obstacle";
    public const string Adversity = "Adversity";
    public const string CoinMagnet = "CoinMagnet";
    public const string LevelBasePrefab = "LevelBasePrefab";
    public const string LevelEndPrefab = "LevelEndPrefab";
    public const string Coin = "Coin";
    public const string GetCoinObject = "GetCoinObject";
    public const string AntiProjectileShield = "AntiProjectileShield";
    public const string PowerUp = "PowerUp";
    public const string PlayerNormalProjectile = "PlayerNormalProjectile";
    public const string Untagged = "Untagged";
}
