/*
 * A power-up that, once triggered, drifts left while bobbing on a sine wave above its start
 * height. Preparation resolves the prefab and derives the amplitude from sinHeight. Update moves
 * it only while it is activated and LevelPrefabManager is not paused. Player contact plays the
 * collect effect, broadcasts PlayerGotPowerUp and destroys the object after timeToDestroy.
 */
using UnityEngine;

public class SinusPowerUp : BasePowerUp, ITriggerable
{
    private bool isActivated = false;

    private float amplitude;

    [Header("Sinus parameters")]
    [Range(0, 10f)] public float moveSpeed = 1f;

    [Range(1, 10)] public int sinHeight = 1;

    [Range(0f, 10f)] public float frequency = 1f;

    protected override void OnPrepareLevel()
    {
        PreaparePrefab();
        // sinHeight 1 gives amplitude 0, so no bobbing; sinHeight 5 gives 2.
        amplitude = (sinHeight - 1f) / 2f;
    }

    private void Update()
    {
        if (isActivated && !LevelPrefabManager.instance.LevelPrefabPaused)
        {
            transform.Translate(Vector3.left * moveSpeed * Time.deltaTime);

            // The offset runs from 0 to twice the amplitude, so with sinHeight 5 the object stays
            // between startPos.y and startPos.y + 4. The phase follows Time.time, not the moment
            // Trigger was called.
            float x = amplitude + Mathf.Sin(Time.time * frequency) * amplitude;
            transform.position = new Vector3(transform.position.x, startPos.y + x, 0);
        }
    }

    public void Trigger()
    {
        isActivated = true;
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

    /// <summary>
    /// Must run before preparation for type and sinHeight to matter, since PreaparePrefab reads
    /// powerUpType and OnPrepareLevel derives amplitude from sinHeight.
    /// </summary>
    internal void SetValues(Enums.PowerUpType sinPowerUpType, float sinMoveSpeed, int sinAmplitude, float sinFrequency)
    {
        this.powerUpType = sinPowerUpType;
        this.moveSpeed = sinMoveSpeed;
        this.sinHeight = sinAmplitude;
        this.frequency = sinFrequency;
    }

    // rysuj linie nad poerupem oznaczającą zasięg sinusa
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position + new Vector3(0.5f, 0f, 0f), transform.position + new Vector3(0.5f, sinHeight));
        Gizmos.DrawLine(transform.position + new Vector3(-0.2f, 0f, 0f), transform.position + new Vector3(1.2f, 0f, 0f));
        Gizmos.DrawLine(transform.position + new Vector3(-0.2f, sinHeight, 0f), transform.position + new Vector3(1.2f, sinHeight, 0f));
    }
}
