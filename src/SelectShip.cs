/*
 * Runs the ship-selection carousel. LoadShipsInfo must run first, because it sets shipCount and
 * marks which ships are unlocked from the user progress. The two Activate methods move every ship
 * to the right, put the chosen one in the center and schedule an unlock one second later if its
 * condition is met. Swipes animate two ships with iTween and then block further swipes for
 * lockTime. Selecting a ship stores it in GameManager and saves the player data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelectShip : MonoBehaviour
{
	public static SelectShip instance;

	public float animTime = 0.5f;

	public Transform leftPos;

	public Transform rightPos;

	public Transform centerPos;

	public List<ShipHolder> allShips;

	private int shipCount;

	private int currentShip;

	private int shipToUnlock;

	/// <summary>
	/// Longer than the default animTime of 0.5, so a move finishes before the next swipe is
	/// accepted.
	/// </summary>
	private float lockTime = 0.6f;

	private bool swipeBlocked;

	public void Awake()
	{
		if (instance)
		{
			if (instance != this)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
		else
		{
			instance = this;
		}
	}

	private void Start()
	{
		// This writes to the shared ShipInfo assets, so the price change reaches every holder that
		// uses them.
		if (BuildManager.instance.configuration.buildType == Enums.BuildType.Free)
		{
			allShips[2].isVisible = false;
			allShips[3].shipInfo.specialCoinPriceUnlock = 19;
		}
		else
		{
			allShips[2].isVisible = true;
			allShips[3].shipInfo.specialCoinPriceUnlock = 13;
		}
	}

	public void LoadShipsInfo()
	{
		shipCount = allShips.Count;
		currentShip = 0;
		ReadUnlockShipState();
	}

	public void ActivateNewSelectShip()
	{
		CheckHornetVisibility();
		FindNewOrPreviousShip();
		SetShipPositionPosition();
		TryUnlockCurrentShip();
	}

	public void ActivateSelectShip()
	{
		CheckHornetVisibility();
		currentShip = GameManager.instance.currentUserProgress.selectedShipId;
		SetShipPositionPosition();
		TryUnlockCurrentShip();
	}

	private void ReadUnlockShipState()
	{
		// An empty list gets ship 0's enum added, so the first ship always counts as owned.
		if (GameManager.instance.currentUserProgress.unlockShips == null)
		{
			GameManager.instance.currentUserProgress.unlockShips = new List<Enums.Ships>();
		}
		if (GameManager.instance.currentUserProgress.unlockShips.Count == 0)
		{
			GameManager.instance.currentUserProgress.unlockShips.Add(allShips[0].shipInfo.shipEnum);
		}
		// The loop starts at 1, so ship 0 keeps its isUnlocked value from the inspector.
		for (int i = 1; i < shipCount; i++)
		{
			if (GameManager.instance.currentUserProgress.unlockShips.Contains(allShips[i].shipInfo.shipEnum))
			{
				allShips[i].isUnlocked = true;
			}
			else
			{
				allShips[i].isUnlocked = false;
			}
		}
		for (int i = 0; i < shipCount; i++)
		{
			allShips[i].shipInfo.isUnlockInThisGame = allShips[i].isUnlocked;
		}
	}

	/// <summary>
	/// Loops over every ship and keeps the last locked ship whose condition is now met. For
	/// example, if ships 1 and 3 qualify, ship 3 is shown. With none, it falls back to the ship the
	/// user selected.
	/// </summary>
	private void FindNewOrPreviousShip()
	{
		currentShip = -1;
		int numbersOfSpecialCoins = GameManager.instance.currentUserProgress.GetNumbersOfSpecialCoins();
		for (int i = 0; i < shipCount; i++)
		{
			if (allShips[i].shipInfo.unlockMethod == Enums.UnlockMethod.Stars && allShips[i].shipInfo.starPriceUnlock <= MainMenuController.instance.stars && !allShips[i].isUnlocked)
			{
				currentShip = i;
			}
			else if (allShips[i].shipInfo.unlockMethod == Enums.UnlockMethod.SpecialCoins && allShips[i].shipInfo.specialCoinPriceUnlock <= numbersOfSpecialCoins && !allShips[i].isUnlocked)
			{
				currentShip = i;
			}
			else if (allShips[i].shipInfo.unlockMethod == Enums.UnlockMethod.LevelEnd && !allShips[i].isUnlocked)
			{
				if (GameManager.instance.currentUserProgress.IsLevelDone(allShips[i].shipInfo.stageUnlock, allShips[i].shipInfo.levelUnlock))
				{
					currentShip = i;
				}
			}
			else if (allShips[i].shipInfo.unlockMethod == Enums.UnlockMethod.OtherEvent && !allShips[i].isUnlocked && allShips[i].shipInfo.eventOccurred)
			{
				currentShip = i;
			}
		}
		if (currentShip == -1)
		{
			currentShip = GameManager.instance.currentUserProgress.selectedShipId;
		}
	}

	private void SetShipPositionPosition()
	{
		for (int i = 0; i < shipCount; i++)
		{
			allShips[i].transform.position = rightPos.position;
			allShips[i].SetAvailability(allShips[i].isUnlocked);
		}
		// Only the center ship sends its info to the menu.
		allShips[currentShip].transform.position = centerPos.position;
		allShips[currentShip].SetInfo();
	}

	/// <summary>
	/// The index is copied into shipToUnlock, so a swipe during the 1 second delay does not change
	/// which ship unlocks.
	/// </summary>
	private void TryUnlockCurrentShip()
	{
		if (allShips[currentShip].shipInfo.unlockMethod == Enums.UnlockMethod.Stars && allShips[currentShip].shipInfo.CanBeUnlockByStars(MainMenuController.instance.stars) && !allShips[currentShip].isUnlocked)
		{
			shipToUnlock = currentShip;
			Invoke("UnlockCurrentShip", 1f);
		}
		else if (allShips[currentShip].shipInfo.unlockMethod == Enums.UnlockMethod.SpecialCoins && allShips[currentShip].shipInfo.CanBeUnlockBySpecialCoins(GameManager.instance.currentUserProgress.GetNumbersOfSpecialCoins()) && !allShips[currentShip].isUnlocked)
		{
			shipToUnlock = currentShip;
			Invoke("UnlockCurrentShip", 1f);
		}
		else if (allShips[currentShip].shipInfo.unlockMethod == Enums.UnlockMethod.LevelEnd && !allShips[currentShip].isUnlocked)
		{
			if (GameManager.instance.currentUserProgress.IsLevelDone(allShips[currentShip].shipInfo.stageUnlock, allShips[currentShip].shipInfo.levelUnlock))
			{
				shipToUnlock = currentShip;
				Invoke("UnlockCurrentShip", 1f);
			}
		}
		else if (allShips[currentShip].shipInfo.unlockMethod == Enums.UnlockMethod.OtherEvent && !allShips[currentShip].isUnlocked && allShips[currentShip].shipInfo.eventOccurred)
		{
			shipToUnlock = currentShip;
			Invoke("UnlockCurrentShip", 1f);
			// Cleared at once so this event triggers a single unlock.
			allShips[currentShip].shipInfo.eventOccurred = false;
		}
	}

	private void UnlockCurrentShip()
	{
		allShips[shipToUnlock].Colorize(Color.white, 1f);
		allShips[shipToUnlock].isUnlocked = true;
		allShips[shipToUnlock].shipInfo.isUnlockInThisGame = true;
		// The unlock is added to the progress in memory only; SelectNewShip saves the player data.
		GameManager.instance.currentUserProgress.unlockShips.Add(allShips[shipToUnlock].shipInfo.shipEnum);
		allShips[shipToUnlock].SetInfo();
	}

	private void CheckHornetVisibility()
	{
		// This only hides the Hornet; nothing here makes it visible again once the flag is set.
		if (!Flags.Check(Flag.CheckPlayedLiveFree))
		{
			for (int i = 0; i < allShips.Count; i++)
			{
				if (allShips[i].shipInfo.shipEnum == Enums.Ships.Hornet)
				{
					Debug.Log("Hornet zablokowany");
					allShips[i].isVisible = false;
					return;
				}
			}
		}
		else
		{
			Debug.Log("Hornet dostępny");
		}
	}

	public void SelectNewShip()
	{
		// A tap that ends a drag does not count as a selection.
		if (PanelSwipe.dragInProgress)
		{
			return;
		}
		Debug.Log("SelectShip: " + ((!allShips[currentShip].isUnlocked) ? "locked" : "unlocked"));
		// Locked ships cannot be chosen; the tap is ignored.
		if (allShips[currentShip].isUnlocked)
		{
			GUISoundManager.instance.MainMenuPlayOnClickSound();
			GameManager.instance.SelectShipByIndex(currentShip);
			MainMenuController.instance.CloseSelectShip();
			GameManager.instance.SavePlayerData();
		}
	}

	public void SwipeLeft()
	{
		if (swipeBlocked)
		{
			return;
		}
		ChangePosition(allShips[currentShip].gameObject, centerPos.position, rightPos.position, animTime);
		int previousShip = currentShip - 1;
		if (previousShip < 0)
		{
			previousShip = shipCount - 1;
		}
		// When the neighbour is hidden, the index steps back twice, so one hidden ship is skipped.
		// For example, 3 with ship 2 hidden gives 1. The wrap below adds shipCount once: 0 with 5
		// ships gives 4.
		if (!allShips[previousShip].isVisible)
		{
			currentShip--;
		}
		currentShip--;
		if (currentShip < 0)
		{
			currentShip += shipCount;
		}
		ChangePosition(allShips[currentShip].gameObject, leftPos.position, centerPos.position, animTime);
		allShips[currentShip].SetInfo();
		LockAndUnlockSwipe();
	}

	public void SwipeRight()
	{
		if (swipeBlocked)
		{
			return;
		}
		ChangePosition(allShips[currentShip].gameObject, centerPos.position, leftPos.position, animTime);
		int nextShip = currentShip + 1;
		if (nextShip >= shipCount)
		{
			nextShip = 0;
		}
		// Same one-ship skip forwards: 1 with ship 2 hidden gives 3, and the index wraps by
		// subtracting shipCount.
		if (!allShips[nextShip].isVisible)
		{
			currentShip++;
		}
		currentShip++;
		if (currentShip >= shipCount)
		{
			currentShip -= shipCount;
		}
		ChangePosition(allShips[currentShip].gameObject, rightPos.position, centerPos.position, animTime);
		allShips[currentShip].SetInfo();
		LockAndUnlockSwipe();
	}

	internal void StopAnim()
	{
		// Stops every tween started by ChangePosition, since all of them share this name.
		iTween.StopByName("changePos");
	}

	public void LockAndUnlockSwipe()
	{
		swipeBlocked = true;
		Invoke("UnlockSwipe", lockTime);
	}

	public void UnlockSwipe()
	{
		swipeBlocked = false;
	}

	public void ChangePosition(GameObject ship, Vector3 startPos, Vector3 endPos, float time)
	{
		if (!ship)
		{
			return;
		}
		// The ship first jumps to the start position, so the tween always runs the full way from
		// there.
		ship.transform.position = startPos;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("position", endPos);
		hashtable.Add("time", time);
		hashtable.Add("name", "changePos");
		iTween.MoveTo(ship, hashtable);
	}
}
