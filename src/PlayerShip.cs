/*
 * Per-ship data: its id, cockpit material, laser weapon and optional bullet and power-up colour
 * overrides.
 */
using UnityEngine;

public class PlayerShip : MonoBehaviour {
    public Enums.Ships shipEnum;
    public Material CockpitMaterial;
    public WeaponBase Weapon;
    public bool OverrideBulletColor = false;
    public Color BulletControlColor;
    public bool OverridePowerupColor = false;
    public Color PowerupControlColor;
}
