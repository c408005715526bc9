/// <summary>
/// Groups the project's enumerations as nested types of one static class, so code reaches each one
/// through it, as in Enums.Ships. Only LevelState sets a value, and that value is 0. So in every
/// enum a member's integer is its zero-based position, and the first member is what an unset field
/// holds.
/// </summary>
public static class Enums
{
    public enum ObjectDestructionType { Time, OnPosition }

    public enum LevelType { Normal, Endless, Boss }

    public enum BuildType
    {
        Free,
        Premium,
        Developer
    }

    public enum PowerUpType
    {
        /// <summary>
        /// none, at 0, is the default of an unset PowerUpType; level, the last member, is 15.
        /// </summary>
        none,
        life,
        antyTurretGun,
        coinMagnet,
        speedUp,
        speedDown,
        slowMo,
        shield,
        rocket,
        antyProjectile,
        random,
        magnetGun,
        shield_x2,
        coinMagnet_x2,
        slowMo_x2,
        level
    }

    public enum Ships
    {
        Nysa,
        Wannolot,
        Bumblebee,
        Ball,
        Hornet,
        Schnurrbart,
        Rust,
        Porcee,
        Firefly,
        Roadhog
    }
    public enum Stages
    {
        stage_1,
        stage_2,
        stage_3
    }

    public enum LevelState
    {
        /// <summary>
        /// Counting on from the explicit 0, stars_1 is 3 and stars_4 is 6, so n stars maps to the
        /// integer n + 2.
        /// </summary>
        unavaible = 0,
        locked,
        unlocked,
        stars_1,
        stars_2,
        stars_3,
        stars_4
    }

    public enum Levels
    {
        /// <summary>
        /// Level_1 is 0, so Level_n casts to the integer n - 1, and Level_13 is 12.
        /// </summary>
        Level_1,
        Level_2,
        Level_3,
        Level_4,
        Level_5,
        Level_6,
        Level_7,
        Level_8,
        Level_9,
        Level_10,
        Level_11,
        Level_12,
        Level_13
    }

    public enum UnlockMethod
    {
        Stars,
        SpecialCoins,
        LevelEnd,
        OtherEvent
    }

    public enum Gender
    {
        unknown,
        male,
        female
    }

    public enum MarketDestynation
    {
        individual,
        instytution
    }

    public enum EquationType
    {
        Addition,
        Substraction,
    }

    public enum CanShoot
    {
        yes,
        no
    }

    public enum HiddenNumbers
    {
        /// <summary>
        /// Each member's integer equals the digit in its name, from _0 as 0 to _9 as 9.
        /// </summary>
        _0, _1, _2, _3, _4, _5, _6, _7, _8, _9
    }

    public enum StoreType
    {
        PC,
        Android,
        Amazon,
        iOS,
        Baidu,
        Bemobi,
        Switch,
    }

    public enum PlayerMovementType
    {
        standard,
        discrete,
        tap,
        swipeAndTap
    }

    public enum Difficulty
    {
        easy,
        normal,
        hard
    }

    public enum ChartState
    {
        Unloaded,
        Loading,
        NoData,
        ErrorLoading,
        Loaded
    }

    public enum CoinType
    {
        normal,
        special
    }

    public enum MathTaskPowerUpType
    {
        Number,
        Equation
    }

    public enum WeaponType
    {
        Laser,
        Projectile
    }

    public enum CsvFileDataType
    {
        Measurment,
        LevelStatistics
    }

    public enum PortalType
    {
        Portal,
        Hyperspace
    }

    public enum PortalPart
    {
        Enter,
        Exit
    }
}
