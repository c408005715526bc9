/*
 * Plays a one-shot animation for the player's newly chosen movement scheme. Start subscribes to
 * the PlayerMovementTypeChanged message. Each broadcast then fires the "Play" trigger on the
 * Animator of whichever of the three assigned objects matches the new type.
 */
using UnityEngine;

public class ControlChangeAnimsPanel : MonoBehaviour
{
    //
    // Public properties
    //

    public GameObject DiscreteMovementAnim;
    public GameObject TapMovementAnim;
    public GameObject StandardMovementAnim;

    //
    // Unity logic
    //

    void Start()
    {
        // The subscription is made in Start, so a change broadcast before this component starts
        // gets no animation.
        Messenger.AddListener<Enums.PlayerMovementType>(Message.PlayerMovementTypeChanged, ShowControlChangeAnimation);
    }

    //
    // Other logic
    //

    void ShowControlChangeAnimation(Enums.PlayerMovementType movementType)
    {
        // If no object is assigned for a type, that animation is skipped; an assigned object must
        // carry an Animator.
        if (movementType == Enums.PlayerMovementType.discrete && DiscreteMovementAnim != null)
        {
            DiscreteMovementAnim.GetComponent<Animator>().SetTrigger("Play");
        }

        if (movementType == Enums.PlayerMovementType.tap && TapMovementAnim != null)
        {
            TapMovementAnim.GetComponent<Animator>().SetTrigger("Play");
        }

        if (movementType == Enums.PlayerMovementType.standard && StandardMovementAnim != null)
        {
            StandardMovementAnim.GetComponent<Animator>().SetTrigger("Play");
        }
    }
}
