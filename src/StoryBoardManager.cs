/*
 * Starts the pre-level story when the level is prepared. It plays the post-level story either on
 * BossDefeated or onLevelFinishStoryDelay seconds after the level finishes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StoryBoardManager : LevelComponent {

	public StoryBoard PreLevelStory;
	public StoryBoard PostLevelStory;
	public float onLevelFinishStoryDelay;

	protected override void OnPrepareLevel()
	{
		// The listener is added only when a post story exists, because PlayPostStory calls Play on
		// it without a null check.
		if (PostLevelStory != null) {
			Messenger.AddListener (Message.BossDefeated, PlayPostLevelStory);
		}
		if (PreLevelStory != null) {
			PreLevelStory.Play ();
		}
	}

	protected override void OnLevelFinish ()
	{
		if (PostLevelStory != null) {
			Debug.Log ("invoke postStory: " + Time.timeSinceLevelLoad);
			Invoke ("PlayPostLevelStory", onLevelFinishStoryDelay);
		}
	}

	public void PlayPostLevelStory()
	{
		Debug.Log ("postStory play: " + Time.timeSinceLevelLoad);
		PlayPostStory ();
	}

	private void PlayPostStory()
	{
		PostLevelStory.Play ();
	}
}
