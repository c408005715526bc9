/*
 * Picks a random power-up type from the types flagged available in the inspector list, avoiding a
 * repeat of the previous pick. Awake registers the first instance as the static singleton and
 * builds availablePowerups once from powerUpAvailability; all three pickers read that list. The
 * pickers share _lastPowerUp, so calls to any of them change what the next call can return. The
 * random type is not recorded as the last pick of a draw, so it may come up twice in a row.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PowerUpsManager : LevelComponent
{
    #region Instance
    /// <summary>
    /// Set by the first Awake to run; any later instance destroys its own GameObject.
    /// </summary>
    public static PowerUpsManager instance;
    #endregion

    #region PowerUps


    /// <summary>
    /// In Awake, every powerUpAvailability entry with this type gets its newPowerup flag set,
    /// whether or not it is available.
    /// </summary>
    public Enums.PowerUpType newPowerUp;

    public List<PowerUpAvailable> powerUpAvailability;
    #endregion

    #region List of available PowerupTypes
    /// <summary>
    /// Built in Awake in the same order as powerUpAvailability, so the two-entry branches below
    /// depend on that order.
    /// </summary>
    List<Enums.PowerUpType> availablePowerups;
    #endregion

    #region private fields
    /// <summary>
    /// Starts as the enum's zero-valued member, so with three or more entries the first pick also
    /// rejects that member if it is in the list.
    /// </summary>
    Enums.PowerUpType _lastPowerUp;
    #endregion

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            // Returning here keeps a duplicate from building its own list before it is destroyed.
            return;
        }

        availablePowerups = new List<Enums.PowerUpType>();

        for (int i = 0; i < powerUpAvailability.Count; i++)
        {
            if(newPowerUp == powerUpAvailability[i].powerupType)
            {
                powerUpAvailability[i].newPowerup = true;
            }

            if(powerUpAvailability[i].available)
            {
                availablePowerups.Add(powerUpAvailability[i].powerupType);
            }
        }

        if(availablePowerups.Count < 2)
        {
            Debug.LogWarning("Nie można losować powerupów bez powtórzeń! Muszą być dostępne conajmniej dwa!");
        }
    }


    #region old
    public Enums.PowerUpType GetRandomPowerUpType()
    {

        // With a single entry it is returned with no repeat check, and _lastPowerUp is not
        // updated.
        if (availablePowerups.Count < 2)
        {
            return availablePowerups[0];
        }

        //Dwa dostępne powerupy, należy wybrać na przemiennie 
        if (availablePowerups.Count == 2)
        {
            // With two entries the pick alternates, e.g. [shield, slowMo] with last shield gives
            // slowMo, which becomes the last pick.
            if (availablePowerups[0] == _lastPowerUp)
            {
                return _lastPowerUp = availablePowerups[1];
            }
            else
            {

                return _lastPowerUp = availablePowerups[0];
            }
        }

        Enums.PowerUpType power;

        // Draws until the result differs from the last pick; with four distinct entries each draw
        // succeeds with chance 3/4.
        do
        {
            power = availablePowerups[Random.Range(0, availablePowerups.Count)];
        } while (power == _lastPowerUp);

        // The random type is never stored as the last pick, so the next call does not exclude it.
        if (power != Enums.PowerUpType.random)
        {
            _lastPowerUp = power;
        }
        return power;
    }

    public Enums.PowerUpType GetRandomPowerUpTypeExcept(params Enums.PowerUpType[] excludedTypes)
    {
        if (availablePowerups.Count < 2)
        {
            return availablePowerups[0];
        }

        //Dwa dostępne powerupy, należy wybrać na przemiennie 
        if (availablePowerups.Count == 2)
        {
            // With no exclusions it alternates like GetRandomPowerUpType; if neither entry equals
            // the last pick, it falls through to the draw loop.
            if (excludedTypes.Length == 0)
            {
                if (availablePowerups[0] == _lastPowerUp)
                {
                    return _lastPowerUp = availablePowerups[1];
                }
                else if (availablePowerups[1] == _lastPowerUp)
                {
                    return _lastPowerUp = availablePowerups[0];
                }
            }
            else 
            if (excludedTypes.Length == 1)
            {

                // With one exclusion the other entry is returned; if the exclusion matches neither
                // entry, it falls through to the draw loop.
                if (excludedTypes.Contains(availablePowerups[0]))
                {
                    return availablePowerups[1];
                }
                else if (excludedTypes.Contains(availablePowerups[1]))
                {
                    return availablePowerups[0];
                }
            }
            else if(excludedTypes.Length == 2)
            {
                Debug.Log("PowerUpManager: nie ma możliwości wylosowania powerupa!");
            }
        }

        Enums.PowerUpType power;
        int allowedCount = availablePowerups.Count(type => !excludedTypes.Contains(type));

        if (allowedCount == 0)
        {
            return Enums.PowerUpType.none;
        }

        do
        {
            Debug.Log("While...");
            // Rejects any excluded type, and the last pick while another type is allowed.
            power = availablePowerups[Random.Range(0, availablePowerups.Count)];
        } while ((power == _lastPowerUp && allowedCount > 1) || excludedTypes.Contains(power));

        if (power != Enums.PowerUpType.random)
        {
            _lastPowerUp = power;
        }
        return power;
    }
    #endregion

    /// <summary>
    /// Builds a filtered copy of the available types, drops the last pick when more than one
    /// remains, then draws once with no retry loop. Example: available [a, b, c], exclude b, last a
    /// gives [a, c], then [c], so the result is c.
    /// </summary>
    public Enums.PowerUpType GetRandomPowerUpTypeExcept_new(params Enums.PowerUpType[] excludedTypes)
    {
         Enums.PowerUpType power; 
        List<Enums.PowerUpType> temp_availablePowerups = new List<Enums.PowerUpType>();

        for (int i = 0; i < availablePowerups.Count; i++)
        {
            if (!excludedTypes.Contains(availablePowerups[i]))
            {
                temp_availablePowerups.Add(availablePowerups[i]);
            }
        }

        //zdaża się że to wylosowanie - dlatego usuwamy ten element z tej listy jeżeli ma więcej niż 1 element
        if(temp_availablePowerups.Count > 1)
        {
            // Remove drops only the first matching entry and does nothing when the last pick is
            // absent, e.g. when it was excluded.
            temp_availablePowerups.Remove(_lastPowerUp);
        }

        // The upper bound of the integer Random.Range is exclusive, so every index in the filtered
        // list can be drawn.
        power = temp_availablePowerups[Random.Range(0, temp_availablePowerups.Count)];

        if (power != Enums.PowerUpType.random)
        {
            _lastPowerUp = power;
        }

        return power;
    }

}
