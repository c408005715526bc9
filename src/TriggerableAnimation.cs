/*
 * BeginAnimation sets the Animator's "Run" trigger; OnAnimationEnded, callable by name from an
 * animation event, invokes AnimationEnded if assigned.
 */
using System;
using UnityEngine;

public class TriggerableAnimation : MonoBehaviour
{
    public Action AnimationEnded;

    public void BeginAnimation()
    {
        GetComponent<Animator>().SetTrigger("Run");
    }

    void OnAnimationEnded()
    {
        if (AnimationEnded != null)
            AnimationEnded();
    }
}
