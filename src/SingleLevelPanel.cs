/*
 * Level-select tile. SetStars takes a level state, updates the stars, medal and lock image, and
 * records whether the level is locked or unavailable. StartLevel reads those flags when the tile
 * is clicked. Normal and Boss levels show star states from locked up to four stars, while Endless
 * levels only switch the lock on or off. Clicks made while a panel drag is in progress are
 * ignored.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SingleLevelPanel : MonoBehaviour {

	public int stage;
	public Enums.LevelType levelType;
	public int level;
	[Space(10)]
	public GameObject backgroundImage;
	public Image star1;
	public Image star2;
	public Image star3;
	public GameObject medalImage;
	public GameObject lockImage;
	public Color onColor;
	public Color offColor;
	[Space(10)]
	public GameObject specialIconOnLocked;

	/// <summary>
	/// Set true by either SetStars path for the unavailable state; only the normal locked case sets
	/// it back to false.
	/// </summary>
	private bool isLevelUnavaible;

	/// <summary>
	/// Starts true, so a tile that never received SetStars does not load outside developer builds.
	/// </summary>
	private bool isLevelLocked = true;

	public void StartLevel()
	{
		if (!PanelSwipe.dragInProgress) {
			// In free builds, an unavailable level opens the free panel and the click stops here.
			if (BuildManager.instance.configuration.buildType == Enums.BuildType.Free && isLevelUnavaible) {
				//unavaible
				MainMenuController.instance.OpenFreePanel();
				return;
			}

			// A locked level shows the stage lock info only when its stage is above 0 and that
			// stage's level 0 is still locked; in every other case nothing is shown.
			if (isLevelLocked) {
				if (stage > 0) {
					if (!GameManager.instance.currentUserProgress.IsLevelUnlocked (stage, 0)) {
						MainMenuController.instance.OpenStageLockInfo (stage);
					}
				}
			} 
			
			// Developer builds load even locked levels, after any lock info above has already been
			// opened.
			if (!isLevelLocked || BuildManager.instance.configuration.buildType == Enums.BuildType.Developer) {
				GameManager.instance.LoadLevel (stage, level, levelType);
			}
		}

	}

	public void SetStars(Enums.LevelState lvlState){
		// Level types other than these three leave the tile unchanged.
		switch (levelType) {
		case Enums.LevelType.Normal:
		case Enums.LevelType.Boss:
			SetStarsNormal (lvlState);
			break;
		case Enums.LevelType.Endless:
			SetStarsEndless (lvlState);
			break;
		}


	}

	private void SetStarsEndless(Enums.LevelState lvlState){
		// The lock image color is changed only for the unavailable state, and an unlocked Endless
		// level keeps whatever star colors it had before.
		if (lvlState == Enums.LevelState.locked || lvlState == Enums.LevelState.unavaible) {
			lockImage.SetActive (true);
			star1.color = offColor;
			star2.color = offColor;
			star3.color = offColor;
			medalImage.SetActive (false);
			isLevelLocked = true;

			if (lvlState == Enums.LevelState.unavaible) {
				isLevelUnavaible = true;
				lockImage.GetComponent<Image> ().color = MainMenuController.instance.levelUnavailable;
			}
		} else {
			lockImage.SetActive (false);
			isLevelLocked = false;
		}

	}

	private void SetStarsNormal(Enums.LevelState lvlState){
		switch (lvlState) {
		case Enums.LevelState.unavaible:
		case Enums.LevelState.locked:

			star1.color = offColor;
			star2.color = offColor;
			star3.color = offColor;
			medalImage.SetActive (false);
			lockImage.SetActive (true);

			isLevelLocked = true;

			if (lvlState == Enums.LevelState.unavaible) {
				isLevelUnavaible = true;
					lockImage.GetComponent<Image> ().color = MainMenuController.instance.levelUnavailable;
			} else {
				isLevelUnavaible = false;
					lockImage.GetComponent<Image> ().color = MainMenuController.instance.levelAvailable;
			}

			break;
		case Enums.LevelState.unlocked:

			star1.color = offColor;
			star2.color = offColor;
			star3.color = offColor;
			medalImage.SetActive (false);
			lockImage.SetActive (false);
			isLevelLocked = false;

			break;
		case Enums.LevelState.stars_1:

			star1.color = onColor;
			star2.color = offColor;
			star3.color = offColor;
			medalImage.SetActive (false);
			lockImage.SetActive (false);
			isLevelLocked = false;

			break;
		case Enums.LevelState.stars_2:

			star1.color = onColor;
			star2.color = onColor;
			star3.color = offColor;
			medalImage.SetActive (false);
			lockImage.SetActive (false);
			isLevelLocked = false;

			break;
		case Enums.LevelState.stars_3:

			star1.color = onColor;
			star2.color = onColor;
			star3.color = onColor;
			medalImage.SetActive (false);
			lockImage.SetActive (false);
			isLevelLocked = false;

			break;
		case Enums.LevelState.stars_4:

			star1.color = onColor;
			star2.color = onColor;
			star3.color = onColor;
			medalImage.SetActive (true);
			lockImage.SetActive (false);
			isLevelLocked = false;

			break;
		
		}

		// Only the Normal/Boss path refreshes the special icon.
		SpecialIcon ();
	}

	private void SpecialIcon(){
		if (specialIconOnLocked != null) {
			// Shown while the ship at index 1 of allShipInfo is still locked, so allShipInfo must
			// hold at least two entries.
			if (!GameManager.instance.allShipInfo [1].isUnlockInThisGame) {
				specialIconOnLocked.SetActive (true);
			} else {
				specialIconOnLocked.SetActive (false);
			}
		}
	}
}
