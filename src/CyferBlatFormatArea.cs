/*
 * Trigger zone that broadcasts itself when an object tagged Player enters. CyferBlat then reads
 * its panel type, its hidden-digit count and its changeStateOnStart flag.
 */
using UnityEngine;
public class CyferBlatFormatArea : MonoBehaviour
{
    public override string ToString()
    {
        return "Format: " + PanelType + ", Hidden: " + HideNumbers;
    }

    public int HideNumbers;
    public CyferBlat.PanelType PanelType;
    public bool changeStateOnStart;

    void OnTriggerEnter2D(Collider2D other)
    {        
        switch (other.gameObject.tag)
        {
            case Tag.Player:
                Messenger.Broadcast(Message.PlayerEneteredFormatArea, this);
                break;

            default:
                break;
        }
    }
}
