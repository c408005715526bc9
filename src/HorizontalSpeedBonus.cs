/*
 * Player pickup: on trigger it broadcasts a speed change multiplied by the level speed multiplier
 * and a duration divided by it, then destroys itself. For example, with a multiplier of 2, a
 * change of 1 becomes 2 and a time of 4 becomes 2.
 */
using UnityEngine;

public class HorizontalSpeedBonus : MonoBehaviour {

    public float ChangeSpeedBy;
    public float AffectionTime;

    void OnTriggerEnter2D(Collider2D other)
    {
        switch (other.gameObject.tag)
        {
            case Tag.Player:
                float speedMultipliedChange = ChangeSpeedBy * LevelSpeedManager.instance.SpeedMultiplier;
                float time = AffectionTime / LevelSpeedManager.instance.SpeedMultiplier;
                Messenger.Broadcast<float, float>(Message.PlayerAffectedByHorizontalSpeedBonus, speedMultipliedChange, time);
                Destroy(gameObject);
                break;
        }
    }
}
