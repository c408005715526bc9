/*
 * Shows and hides warning sprites by a 1-based position; position 1 is the first SpriteRenderer in
 * child order.
 */
using UnityEngine;

public class RocketsWarningPanel : MonoBehaviour
{
	public static RocketsWarningPanel instance;

	public SpriteRenderer[] WarningSprites;

	private void Awake()
	{
		if (instance)
		{
			if (instance != this)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}
		else
		{
			instance = this;
		}
	}

	private void Start()
	{
		// Including inactive children keeps hidden warnings in the array; this replaces any array
		// set in the inspector.
		WarningSprites = GetComponentsInChildren<SpriteRenderer>(true);
	}

	public void HideWarning(int position)
	{
		WarningSprites[position - 1].gameObject.SetActive(false);
	}

	public void ShowWarning(int position)
	{
		WarningSprites[position - 1].gameObject.SetActive(true);
	}
}
