/*
 * Resolves which power-up a level object carries and creates its visual. PreaparePrefab turns the
 * level and random placeholder types into a concrete type, instantiates the matching prefab as a
 * child, keeps it in powerupPrefab and records startPos. Subclasses call it before showing or
 * hiding that prefab. Random picks come from GetRandomPowerUp, which asks PowerUpsManager for any
 * type except random, and also except life when the player's life count equals LifeCount.
 */
using UnityEngine;
using static Enums;

public class BasePowerUp : LevelComponent
{
    public PowerUpType powerUpType;

    [Header("Visuals and sounds")]
    public ParticleSystem collectParticleSystem;

    protected Vector3 startPos;

    protected GameObject powerupPrefab;

    /// <summary>
    /// Seconds subclasses pass to Destroy after a pickup, so the collect particles can play before
    /// the object is removed.
    /// </summary>
    protected float timeToDestroy = 2f;

    protected void PreaparePrefab()
    {
        if (powerUpType == PowerUpType.level)
        {
            // A level-type slot takes the type PowerUpsManager picks; if that pick is random
            // itself, it is resolved once more below.
            PowerUpType levelType = PowerUpsManager.instance.GetRandomPowerUpType();

            if (levelType == PowerUpType.random)
            {
                PowerUpType _type = GetRandomPowerUp();
                // Random branches always instantiate slot 9, while powerUpType becomes the drawn
                // type.
                powerupPrefab = Instantiate(LevelAssetsManager.instance.powerUpPrefabs[9], transform);
                powerUpType = _type;
            }
            else
            {
                // Enum value minus one indexes the prefab list: a type whose value is 3 uses
                // powerUpPrefabs[2].
                powerupPrefab = Instantiate(LevelAssetsManager.instance.powerUpPrefabs[(int)levelType-1], transform);
                powerUpType = levelType;
            }
        }
        else if (powerUpType == PowerUpType.random)
        {
            PowerUpType _type = GetRandomPowerUp();
            powerupPrefab = Instantiate(LevelAssetsManager.instance.powerUpPrefabs[9], transform);
            powerUpType = _type;
        }
        else
        {
            powerupPrefab = Instantiate(LevelAssetsManager.instance.powerUpPrefabs[(int)powerUpType - 1], transform);
        }

        startPos = transform.position;

        if (collectParticleSystem == null)
        {
            Debug.Log("PowerUp: brak collect particle");
        }
    }

    private static PowerUpType GetRandomPowerUp()
    {
        PowerUpType _randomPowerUp;

        PlayerController player = LevelAssetsManager.instance.playerController;

        int numberOfLifes = player.GetNumberOfLifes();

        if (numberOfLifes == player.LifeCount)
        {
            _randomPowerUp = PowerUpsManager.instance.GetRandomPowerUpTypeExcept_new(new PowerUpType[] { PowerUpType.random, PowerUpType.life });
        }
        else
        {
            _randomPowerUp = PowerUpsManager.instance.GetRandomPowerUpTypeExcept_new(new PowerUpType[] { PowerUpType.random });
        }

        return _randomPowerUp;
    }
}
