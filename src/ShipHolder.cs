/*
 * Holds one carousel ship: its ShipInfo asset, its unlock and visibility state, and the sprites
 * that show whether it is locked. Color changes happen at once or fade in a coroutine. SetInfo
 * sends the ship's data to the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShipHolder : MonoBehaviour
{
	[Header("Ship informations")]
	public ShipInfo shipInfo;

	public bool isUnlocked;

	[Header("Visuals")]
	public List<SpriteRenderer> spritesToColorize;

	public bool isVisible = true;

	public void SetAvailability(bool unlocked)
	{
		isUnlocked = unlocked;
		if (isUnlocked)
		{
			Colorize(Color.white);
		}
		else
		{
			// Locked ships are drawn black.
			Colorize(Color.black);
		}
	}

	/// <summary>
	/// A time of 0 sets every sprite at once; any other value starts a fade of that length.
	/// </summary>
	public void Colorize(Color color, float time = 0f)
	{
		if (time == 0f)
		{
			for (int i = 0; i < spritesToColorize.Count; i++)
			{
				spritesToColorize[i].color = color;
			}
		}
		else
		{
			StartCoroutine(ColorizeAnim(color, time));
		}
	}

	private IEnumerator ColorizeAnim(Color color, float time)
	{
		float timer = 0f;
		// The fade starts from the first sprite's color, so the list needs at least one entry.
		Color startColor = spritesToColorize[0].color;
		while (timer < time)
		{
			timer += Time.deltaTime;
			Color tmp = Color.Lerp(startColor, color, timer / time);
			for (int i = 0; i < spritesToColorize.Count; i++)
			{
				spritesToColorize[i].color = tmp;
			}
			yield return null;
		}
		// Sets the exact target after the loop, as the last frame's lerp may stop short of it.
		for (int i = 0; i < spritesToColorize.Count; i++)
		{
			spritesToColorize[i].color = color;
		}
	}

	public void SetInfo()
	{
		MainMenuController.instance.SetShipInfo(shipInfo, isUnlocked);
	}
}
