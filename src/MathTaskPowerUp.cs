/*
 * Announces a power-up on the CyferBlat panel before it appears in a row away from the player.
 * Trigger creates the hidden prefab, draws a row different from the player's and shows the warning
 * icon. After WarningAnimationTime the row appears as an equation or a number. After
 * ParticleDelayTime the object moves to that row right of the camera centre and enables its
 * collider. After PowerupDelayTime the panel resets and the prefab shows. Player contact then
 * plays the collect effect, broadcasts PlayerGotPowerUp and destroys the object.
 */
using System;
using UnityEngine;
using static Enums;

public class MathTaskPowerUp : BasePowerUp, ITriggerable
{
    public ParticleSystem spawnParticleSystem;

    [Space(20)]
    public MathTaskPowerUpType mathTaskPowerupType;

    [Header("Timing")]
    public float WarningAnimationTime = 1f;

    public float ParticleDelayTime = 1f;

    public float PowerupDelayTime = 1f;

    [Space(10)]
    public float SpawnPositionOffset = 2f;

    private int _newPosition;

    private CyferBlat _cyferblat;

    public void Trigger()
    {
        PreaparePrefab();
        powerupPrefab.SetActive(false);

        int actualPosition = LevelAssetsManager.instance.playerController.GetPlayerPosition();
        _newPosition = RandomNewPosition(actualPosition);
        _cyferblat = FindObjectOfType<CyferBlat>();
        ShowWarning();

        if (mathTaskPowerupType == MathTaskPowerUpType.Equation)
        {
            // Invoke finds ShowEquation, ShowNumber, SpawnPowerUp and ShowPrefab by name, so
            // renaming any of them breaks the chain without a compile error.
            Invoke("ShowEquation", WarningAnimationTime);
        }
        else
        {
            Invoke("ShowNumber", WarningAnimationTime);
        }
    }

    private void ShowWarning()
    {
        Sprite _icon = LevelAssetsManager.instance.powerUpWhiteSprites[(int)powerUpType-1];
        _cyferblat.SetWarningImageOnPanel(_icon);
    }

    private void ShowEquation()
    {
        _cyferblat.SetEquationOnPanel(_newPosition);
        Invoke("SpawnPowerUp", ParticleDelayTime);
    }

    private void ShowNumber()
    {
        _cyferblat.SetNumberOnPanel(_newPosition);
        Invoke("SpawnPowerUp", ParticleDelayTime);
    }

    private void SpawnPowerUp()
    {
        spawnParticleSystem.Play();

        float spawnX = Camera.main.ViewportToWorldPoint(0.5f * Vector3.one).x + SpawnPositionOffset;
        // Row 5 is placed at y = 4, the inverse of the y + 1 height convention used for cubes and
        // rockets.
        transform.position = new Vector3(spawnX, _newPosition - 1);
        GetComponent<BoxCollider2D>().enabled = true;
        Invoke("ShowPrefab", PowerupDelayTime);
    }

    private void ShowPrefab()
    {
        _cyferblat.HardResetPanel();
        powerupPrefab.SetActive(true);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        switch (other.gameObject.tag)
        {
            case Tag.Player:
                if (collectParticleSystem != null)
                    collectParticleSystem.Play();

                powerupPrefab.SetActive(false);

                Messenger.Broadcast(Message.PlayerGotPowerUp, powerUpType, other.transform.position);
                Destroy(gameObject, timeToDestroy);
                break;

            default: break;
        }
    }

    private int RandomNewPosition(int actualPosition)
    {
        int newPosition;

        do
        {
            // The upper bound is exclusive, so rows are 1..8; a draw equal to the player's row,
            // say 3, is simply drawn again.
            newPosition = UnityEngine.Random.Range(1, 9);
        }
        while (actualPosition == newPosition);

        return newPosition;
    }
}
