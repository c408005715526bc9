/*
 * Broadcasts BossFightBegin the first time a collider tagged Player enters this 2D trigger.
 */
using UnityEngine;

public class BossTrigger : MonoBehaviour
{
    private bool _triggered;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!_triggered)
        {
            switch (other.gameObject.tag)
            {
                case Tag.Player:
                    Messenger.Broadcast(Message.BossFightBegin);
                    // The flag stops later entries from starting the fight again.
                    _triggered = true;
                    break;
                default:
                    break;
            }
        }
    }
}
