/*
 * Colours a level pickup's particles by the size and direction of its vertical shift during level
 * preparation. When the player enters its trigger, it broadcasts the signed shift amount.
 */
using UnityEngine;

public class VerticalSpeedBoost : LevelComponent
{
    public int ChangePostionBy;

    protected override void OnPrepareLevel()
    {
        ParticleSystem particles = GetComponentInChildren<ParticleSystem>(true);
        Material material;
        // A magnitude of n picks material n - 1: +2 uses MoveVertUpMaterials[1] and -3 uses
        // MoveVertDownMaterials[2].
        if (ChangePostionBy > 0)
        {
            material = LevelAssetsManager.instance.MoveVertUpMaterials[ChangePostionBy - 1];
        }
        else
        {
            material = LevelAssetsManager.instance.MoveVertDownMaterials[-1 * ChangePostionBy - 1];
        }
        particles.GetComponent<ParticleSystemRenderer>().material = material;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        string tag = other.gameObject.tag;
        if (tag == Tag.Player)
        {
            // Only the player tag triggers the broadcast; the shift is signed, positive for up.
            Messenger.Broadcast<int>(Message.PlayerAffectedByVerticalSpeedBoost, ChangePostionBy);
        }
    }
}
