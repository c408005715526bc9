/*
 * Marks one power-up type as available and flags whether it is new.
 */
using System;
using UnityEngine;

[Serializable]
public class PowerUpAvailable{

	public Enums.PowerUpType powerupType;
	[HideInInspector]
	public bool newPowerup;
	public bool available = true;
}
