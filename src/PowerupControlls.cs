/*
 * Shows which power-up the player holds and how much of it is left. A single static instance
 * subscribes to Messenger's got and used power-up messages when the level is prepared. Each pickup
 * lights one icon in controllersImages. Two radial fill images track what remains: one for the two
 * gun types and one for the rest. Timed power-ups run a coroutine that drains the fill each frame,
 * and currentPowerUp acts as the token that lets a newer countdown or a reset stop an older one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PowerupControlls : LevelComponent
{

    public static PowerupControlls instance = null;

    public Color disabledColor;
    public Color enabledColor;

    public List<Image> controllersImages = new List<Image>();

    public Image powerUpTimeControll;
    public Image powerUpBulletControll;
    public Image powerUpTimeFrame;
    public Image powerUpBulletFrame;

    public Animator newPowerupAnimator;


    private Enums.PowerUpType currentPowerUp;

    void Awake()
    {
        // The first instance is kept. Any later duplicate destroys its whole GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
    }

    protected override void OnPrepareLevel()
    {
        Messenger.AddListener<Enums.PowerUpType, Vector3>(Message.PlayerGotPowerUp, OnNewPowerUp);
        Messenger.AddListener<Enums.PowerUpType>(Message.PlayerUsedPowerUp, OnPowerUpUsed);

        TurnOffAll();

        // The current ship may override the frame colours; otherwise the colours set in the
        // inspector remain.
        if (PlayerController.instance.CurrentShip.OverrideBulletColor)
        {
            powerUpBulletFrame.color = PlayerController.instance.CurrentShip.BulletControlColor;
        }
        if (PlayerController.instance.CurrentShip.OverridePowerupColor)
        {
            powerUpTimeFrame.color = PlayerController.instance.CurrentShip.PowerupControlColor;
        }
    }

    private void OnNewPowerUp(Enums.PowerUpType powerupType, Vector3 pos)
    {
        // Relies on the order of controllersImages, which must hold at least 10 images, index 0 to
        // 9 matching the cases below. Unlisted types leave the icons unchanged.
        switch (powerupType)
        {
            case Enums.PowerUpType.antyTurretGun:
                TurnOn(0);
                break;
            case Enums.PowerUpType.coinMagnet:
                TurnOn(1);
                break;
            case Enums.PowerUpType.speedDown:
                TurnOn(2);
                break;
            case Enums.PowerUpType.slowMo:
                TurnOn(3);
                break;
            case Enums.PowerUpType.shield:
                TurnOn(4);
                break;
            case Enums.PowerUpType.antyProjectile:
                TurnOn(5);
                break;
            case Enums.PowerUpType.magnetGun:
                TurnOn(6);
                break;
            case Enums.PowerUpType.shield_x2:
                TurnOn(7);
                break;
            case Enums.PowerUpType.coinMagnet_x2:
                TurnOn(8);
                break;
            case Enums.PowerUpType.slowMo_x2:
                TurnOn(9);
                break;
            default:
                break;
        }
    }

    private void OnPowerUpUsed(Enums.PowerUpType powerupType)
    {
        // On use, every icon is dimmed and the matching fill is set full. The _x2 types are not
        // listed, so their fill is not set here.
        TurnOffAll();

        switch (powerupType)
        {
            case Enums.PowerUpType.antyTurretGun:
            case Enums.PowerUpType.magnetGun:
                SetWeaponUsageFillAmount(1);
                break;
            case Enums.PowerUpType.coinMagnet:
                SetUsageFillAmount(1);
                break;
            case Enums.PowerUpType.speedDown:
                SetUsageFillAmount(1);
                break;
            case Enums.PowerUpType.slowMo:
                SetUsageFillAmount(1);
                break;
            case Enums.PowerUpType.shield:
                SetUsageFillAmount(1);
                break;
            case Enums.PowerUpType.antyProjectile:
                SetUsageFillAmount(1);
                break;
            default:
                break;
        }
    }

    private void TurnOffAll()
    {
        for (int i = 0; i < controllersImages.Count; i++)
        {
            controllersImages[i].color = disabledColor;
        }
    }
    private void TurnOn(int index)
    {
        TurnOffAll();
        controllersImages[index].color = enabledColor;
        newPowerupAnimator.SetTrigger("getPowerup");

    }

    public void SetUsageByNumber(Enums.PowerUpType powerUp, int used, int allUses)
    {
        // Gives the used fraction, so 3 of 4 uses yields 0.75.
        float percentageOfUsage = used / (float)allUses;
        SetUsage(powerUp, percentageOfUsage);
    }

    public void SetUsageInTime(Enums.PowerUpType powerUp, float time)
    {
        // The string form of StartCoroutine passes a single argument, which is why the type and
        // duration travel together in one object.
        StartCoroutine("UpdatePowerUpUsage", new PowerUpCoroutineParameters
        {
            PowerUpType = powerUp,
            Time = time
        });
    }

    private IEnumerator UpdatePowerUpUsage(PowerUpCoroutineParameters parameters)
    {
        // Claims the fill for this type. If another type later overwrites currentPowerUp, this
        // loop exits on its next check and leaves the fill where it was. Two runs for the same
        // type both keep writing.
        currentPowerUp = parameters.PowerUpType;
        float timer = 0;
        while (timer <= parameters.Time)
        {
            if (currentPowerUp == parameters.PowerUpType)
            {
                // Counts down from 1 to 0, so Time 10 at timer 2.5 gives 0.75.
                float percentageOfUsage = (parameters.Time - timer) / parameters.Time;
                SetUsage(parameters.PowerUpType, percentageOfUsage);
            }
            else
            {
                yield break;
            }
            yield return new WaitForEndOfFrame();
            // Time is added after the frame wait, so the first frame shows a full fill of 1.
            timer += Time.deltaTime;
        }
        // Only a countdown that runs to the end empties the fill; an interrupted one skips this
        // line.
        SetUsage(parameters.PowerUpType, 0);
    }

    public void SetUsage(Enums.PowerUpType powerUp, float percentageOfUsage, bool resetCurrentPoweup = false)
    {
        // Passing true releases the claim, so any running countdown stops on its next frame.
        if (resetCurrentPoweup)
        {
            currentPowerUp = Enums.PowerUpType.none;
        }

        switch (powerUp)
        {
            case Enums.PowerUpType.antyTurretGun:
            case Enums.PowerUpType.magnetGun:
                SetWeaponUsageFillAmount(percentageOfUsage);
                break;
            case Enums.PowerUpType.coinMagnet:
            case Enums.PowerUpType.speedDown:
            case Enums.PowerUpType.slowMo:
            case Enums.PowerUpType.shield:
            case Enums.PowerUpType.antyProjectile:
            case Enums.PowerUpType.shield_x2:
            case Enums.PowerUpType.coinMagnet_x2:
            case Enums.PowerUpType.slowMo_x2:
                SetUsageFillAmount(percentageOfUsage);
                break;
            default:
                break;
        }
    }

    private void SetUsageFillAmount(float percentageOfUsage)
    {
        powerUpTimeControll.fillAmount = percentageOfUsage;
    }

    private void SetWeaponUsageFillAmount(float percentageOfUsage)
    {
        powerUpBulletControll.fillAmount = percentageOfUsage;
    }

    /// <summary>
    /// Clears the claim and empties only the time fill; the weapon fill keeps its value.
    /// </summary>
    internal void SetUsageControllToZero()
    {
        currentPowerUp = Enums.PowerUpType.none;
        powerUpTimeControll.fillAmount = 0;
    }

    private class PowerUpCoroutineParameters
    {
        public Enums.PowerUpType PowerUpType;
        public float Time;
    }
}
