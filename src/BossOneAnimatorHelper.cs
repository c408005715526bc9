/*
 * Relays animation events from the animated child to the BossOneController on a parent, whose
 * coroutines wait for them.
 */
using UnityEngine;

public class BossOneAnimatorHelper : MonoBehaviour
{
    BossOneController Parent;

    void Start()
    {
        Parent = GetComponentInParent<BossOneController>();
    }

    public void ShowupAnimationEnded()
    {
        Parent.ShowupAnimationEnded();
    }

    public void EscapeAnimationEnded()
    {
        Parent.EscapeAnimationEnded();
    }
}
