/*
 * Contract letting an object react to a WeaponBase passed to Interact.
 */
using UnityEngine;

public interface ILaserInteractable
{
    void Interact(WeaponBase laser);
}
