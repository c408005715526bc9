/*
 * Contract for objects that can be set off through a parameterless Trigger.
 */
using UnityEngine;

public interface ITriggerable
{
    void Trigger();
}
