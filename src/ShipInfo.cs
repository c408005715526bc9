/*
 * Asset that describes one ship: its name texts, its unlock method and price, and the event and
 * unlock flags that SelectShip reads and writes while the game runs.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Inventory/New ship", order = 1)]
public class ShipInfo : ScriptableObject
{
	public Enums.Ships shipEnum;

	public LocalizedString shipName;

	public LocalizedString description;

	[Header("Prices")]
	public Enums.UnlockMethod unlockMethod;

	[Space(5f)]
	public int starPriceUnlock;

	[Space(5f)]
	public int specialCoinPriceUnlock;

	[Space(5f)]
	[Range(0f, 2f)]
	public int stageUnlock;

	[Range(0f, 12f)]
	public int levelUnlock;

	public LocalizedString unlockDescription;

	public bool eventOccurred;

	[HideInInspector]
	public bool isUnlockInThisGame;

	private void OnEnable()
	{
		// Resets the event flag whenever the asset is loaded, so it never carries over from
		// earlier runs.
		eventOccurred = false;
	}

	public bool CanBeUnlockByStars(int playerStars)
	{
		if (unlockMethod == Enums.UnlockMethod.Stars && playerStars >= starPriceUnlock)
		{
			return true;
		}
		return false;
	}

	internal bool CanBeUnlockBySpecialCoins(int playerSuperCoins)
	{
		if (unlockMethod == Enums.UnlockMethod.SpecialCoins && playerSuperCoins >= specialCoinPriceUnlock)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Needs an exact stage and level match; finishing a later level does not count.
	/// </summary>
	public bool CanBeUnlockByLevel(int stage, int lvl)
	{
		if (unlockMethod == Enums.UnlockMethod.LevelEnd && stage == stageUnlock && lvl == levelUnlock)
		{
			return true;
		}
		return false;
	}
}
