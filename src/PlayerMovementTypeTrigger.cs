/*
 * Broadcasts the inspector-set movement type on PL_PlayerMovementTypeChanged when an object tagged
 * Player enters.
 */
using UnityEngine;

public class PlayerMovementTypeTrigger : MonoBehaviour
{
    [SerializeField]
    public Enums.PlayerMovementType MovmentType;
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(Tag.Player))
        {
            Messenger.Broadcast(Message.PlayerMovementTypeChanged, MovmentType);
        }
    }
}
