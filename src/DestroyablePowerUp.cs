/*
 * Hides a power-up inside a breakable block. Preparation picks the block sprite by stage and
 * height, creates the prefab and hides it. A laser hit through Interact removes the block, enables
 * the collider and shows the prefab. Only after that does player contact play the collect effect,
 * broadcast PlayerGotPowerUp and destroy the object after timeToDestroy.
 */
using UnityEngine;

public class DestroyablePowerUp : BasePowerUp, ILaserInteractable
{
    public GameObject destroyableObject;

    private SpriteRenderer destroyableSR;

    private bool isBlockDestryed = false;

    protected override void OnPrepareLevel()
    {
        destroyableSR = destroyableObject.GetComponentInChildren<SpriteRenderer>(true);
        int _height = Mathf.RoundToInt(transform.position.y);
        // The rounded y is clamped to 0..8 to index the sprite array: y = 3.6 gives 4, y = 12
        // gives 8, y = -1 gives 0.
        _height = Mathf.Clamp(_height, 0, 8);

        switch (GameManager.instance.currentStage)
        {
            case 0:
                destroyableSR.sprite = LevelAssetsManager.instance.W01_destroyableCubesSprites[_height];
                break;

            case 1:
                destroyableSR.sprite = LevelAssetsManager.instance.W02_destroyableCubesSprites[_height];
                break;

            case 2:
                destroyableSR.sprite = LevelAssetsManager.instance.W02_destroyableCubesSprites[_height];
                break;
        }

        PreaparePrefab();
        // PreaparePrefab must run before this line because it is what assigns powerupPrefab.
        powerupPrefab.SetActive(false);
    }

    public void Interact(WeaponBase laser)
    {
        isBlockDestryed = true;
        GetComponent<BoxCollider2D>().enabled = true;
        destroyableObject.SetActive(false);
        powerupPrefab.SetActive(true);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Player contact before the laser hit is ignored.
        if (isBlockDestryed)
        {
            switch (other.gameObject.tag)
            {
                case Tag.Player:
                    //2. odpal animacje , dzwieki , itp

                    if (collectParticleSystem != null)
                        collectParticleSystem.Play();

                    powerupPrefab.SetActive(false);

                    //3. Przeslij informacje do managera logiki gry , ze bonus zostal zebrany
                    Messenger.Broadcast(Message.PlayerGotPowerUp, powerUpType, other.transform.position);

                    Destroy(gameObject, timeToDestroy);
                    break;
            }
        }
    }
}
