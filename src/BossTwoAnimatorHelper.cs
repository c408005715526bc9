/*
 * Relays animation events from the animated child to the BossTwoController2 on a parent, mapping
 * ShowupAnimationEnded onto ShowUpAnimationEnded.
 */
using UnityEngine;

public class BossTwoAnimatorHelper : MonoBehaviour
{
    BossTwoController2 Parent;

    void Start()
    {
        Parent = GetComponentInParent<BossTwoController2>();
    }

    public void ShowupAnimationEnded()
    {
        Parent.ShowUpAnimationEnded();
    }

    public void EscapeAnimationEnded()
    {
        Parent.EscapeAnimationEnded();
    }
}
