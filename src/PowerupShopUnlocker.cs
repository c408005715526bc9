/*
 * Holds the shop power-ups together with the stage and level that unlock each one, and records
 * unlocks in the player progress kept by GameManager. TryUnlockNewItem reads GameManager's current
 * stage and level and unlocks at most one entry per call. GetPowerupUnlockInfo looks up the
 * details of one entry.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class PowerUpUnlock
{
    public Enums.PowerUpType powerUpType;
    public Enums.Stages stageUnlock;
    public Enums.Levels levelUnlock;
    public int price;
    public Sprite powerupIcon;
    public PowerUpUnlock(Enums.PowerUpType _powerUpType)
    {
        powerUpType = _powerUpType;
    }
}

public class PowerupShopUnlocker : MonoBehaviour
{
    public static PowerupShopUnlocker instance;

    /// <summary>
    /// The constructor sets only the type, so stage, level, price and icon keep their defaults
    /// unless serialized values replace them.
    /// </summary>
    public List<PowerUpUnlock> powerUpUnlock = new List<PowerUpUnlock>
    {
        new PowerUpUnlock(Enums.PowerUpType.coinMagnet),
        new PowerUpUnlock(Enums.PowerUpType.shield),
        new PowerUpUnlock(Enums.PowerUpType.speedDown),
        new PowerUpUnlock(Enums.PowerUpType.slowMo),

        new PowerUpUnlock(Enums.PowerUpType.shield_x2),
        new PowerUpUnlock(Enums.PowerUpType.antyProjectile),
        new PowerUpUnlock(Enums.PowerUpType.magnetGun),
        new PowerUpUnlock(Enums.PowerUpType.antyTurretGun),

        new PowerUpUnlock(Enums.PowerUpType.coinMagnet_x2),
        new PowerUpUnlock(Enums.PowerUpType.slowMo_x2),
    };

    void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // The object survives scene loads, so a copy in a later scene destroys itself in the
        // branch above.
        DontDestroyOnLoad(gameObject);
    }
    public Enums.PowerUpType TryUnlockNewItem()
    {
        for (int i = 0; i < powerUpUnlock.Count; i++)
        {
            // Entries are scanned in list order; if two match the same stage and level, the
            // earlier one unlocks now and the other on a later call.
            if (!IsAlreadyUnlock(powerUpUnlock[i]) &&
                (int)powerUpUnlock[i].stageUnlock == GameManager.instance.currentStage &&
                (int)powerUpUnlock[i].levelUnlock == GameManager.instance.currentLevel)
            {

                GameManager.instance.currentUserProgress.unlockInShop.Add(powerUpUnlock[i].powerUpType);
                return powerUpUnlock[i].powerUpType;
            }
        }
        return Enums.PowerUpType.none;
    }


    bool IsAlreadyUnlock(PowerUpUnlock powerUpUnlock)
    {
        return GameManager.instance.currentUserProgress.unlockInShop.Contains(powerUpUnlock.powerUpType);
    }

    internal PowerUpUnlock GetPowerupUnlockInfo(Enums.PowerUpType powerUpType)
    {
        for (int i = 0; i < powerUpUnlock.Count; i++)
        {
            if (powerUpUnlock[i].powerUpType == powerUpType)
            {
                return powerUpUnlock[i];
            }
        }
        // Returns the first entry with that type, or null if none has it.
        return null;
    }
}
