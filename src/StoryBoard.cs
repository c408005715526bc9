/*
 * Plays a sequence of story images, using a fade overlay to hide each swap, with Next/Prev buttons
 * and a skip button that must be held down. Stepping past the last image, or completing the skip
 * hold, runs EndAndHideStoryBoard, which fades out the overlay and music. FinishStory then sets
 * Finished and either returns to the menu or hides the container. Steps are chained through Invoke
 * by method name, so renaming those methods silently breaks the sequence. UserSettings is a
 * serializable holder of player options.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[System.Serializable]
public class UserSettings
{
	public bool music, fx, fps;
	public float gameSpeed;
	public int gameDifficulty;
	public Enums.PlayerMovementType movementType;
}
public class StoryBoard : MonoBehaviour {
	public bool goToMenuOnFinish;
	public float goToMenuDelay = 0.5f;
	public bool showNextStageAnim;
	public GameObject container;
	public bool Finished { get; private set; }

	//Images
	[Header("Fade preStory")]
	public bool fadePre = false;
	public float fadeTimPree = 1.0f;
	public FadeImage FadeImagePre;
	public float fadeTime = 0.5f;
	[Header("Fade postStory")]
	public FadeImage FadeImagePost;
	[Space(10)]
	public Image BackgroundImage;
	public List<StoryImage> allImages;
	/// <summary>
	/// Index into allImages; it may be -1 briefly while Play prepares to show image 0.
	/// </summary>
	private int currentImage = 0;

	[Header("Buttons")]
	public GameObject ButtonsFrame;
	public Button NextButton;
	public Button PrevButton;
	public Image SkipButtonImage;
	public Color disableColor;

	[Header("Skip")]
	public Image skipProgressImage;
	public float skipHoldDownTime = 2.0f;
	private float skipTimer;
	private bool isSkipBtnDown;

	//Sounds
	[Header("Sounds")]
	public AudioSource musicAS = null;

	[Header("Finish story")]
	public float finishFadeOutTime = 3.0f;
	public float finalFadeOutTime = 1.0f;

	public void Play(bool instant = false)
	{
		if (GameManager.instance.music && musicAS != null) {
			LevelMusic.instance.StopMusic ();
			musicAS.Play ();
		}

		if (goToMenuOnFinish) {
			// Drops to -1 so the GoToNextImage increment lands on image 0.
			currentImage--;
			container.gameObject.SetActive (true);

			if (fadePre) {
				FadeImagePre.FadeIn (fadeTimPree);
				// With fadeTimPree 1 and fadeTime 0.5, the first image is shown at 1 s and the
				// buttons appear at 2 s.
				Invoke ("GoToNextImage", fadeTimPree);
				Invoke ("ShowButtons", 2f*fadeTime+fadeTimPree);
			}
			else {
				GoToNextImage ();
				// With fadeTime 0.5, the buttons appear after 2.5 s.
				Invoke ("ShowButtons", fadeTime * 5);
			}

		} else {
			if (allImages != null && allImages.Count > 0) {
				allImages [0].imageGO.SetActive (true);
			}
			container.gameObject.SetActive (true);
			if (instant) {
				FadeImagePost.setAlpha (255);
			} else {
				FadeImagePost.FadeOut (fadeTime * 4);
				Invoke ("ShowButtons", fadeTime * 5);
			}
		}
	}

	public void ShowButtons()
	{
		if (ButtonsFrame != null) {
			ButtonsFrame.SetActive (true);
		}
	}
	public void HideButtons(float time)
	{
		if (ButtonsFrame == null) {return;}
		// Tweens the frame's y from 0 to -100, calling setRTposition with each intermediate value.
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0f, "to", -100, "time", time, "easetype", "linear", "onupdate", "setRTposition"));
	}

	public void setRTposition(float newY)
	{
		if (ButtonsFrame != null) {
			var pos = ButtonsFrame.GetComponent<RectTransform> ().anchoredPosition;
			ButtonsFrame.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (pos.x, newY);
		}
	}

	public void ButtonsOnOff(bool on)
	{
		if (on) {
			NextButton.interactable = true;
			PrevButton.interactable = true;
			SkipButtonImage.color = Color.white;
			SkipButtonImage.raycastTarget = true;
		} else {
			NextButton.interactable = false;
			PrevButton.interactable = false;
			SkipButtonImage.color = disableColor;
			SkipButtonImage.raycastTarget = false;
		}
	}
		
	public void BlockButtons(float time)
	{
		StartCoroutine (BlockBtns (time));
	}

	/// <summary>
	/// Buttons are disabled for the given seconds, then re-enabled regardless of their earlier
	/// state.
	/// </summary>
	IEnumerator BlockBtns(float time)
	{
		ButtonsOnOff (false);
		yield return new WaitForSeconds (time);
		ButtonsOnOff (true);
	}

	public void GoToNextImage()
	{
		currentImage++;

		// Once the index passes the last image, the story ends instead of showing an image.
		if (allImages.Count > currentImage) {
			FadeImagePost.FadeIn (fadeTime);
			StartCoroutine (ShowImage (allImages [currentImage]));
		}
		else {
			EndAndHideStoryBoard ();
		}
	}

	public void GoToPrevImage()
	{
		currentImage--;
		if (currentImage >= 0) {
			FadeImagePost.FadeIn (fadeTime);
			StartCoroutine (ShowImage (allImages [currentImage]));
		}
		else {
			// Undoes the decrement so the index never stays below 0.
			currentImage++;
		}
	}

	public void HideAllImages()
	{
		for (int i = 0; i < allImages.Count; i++) {
			allImages [i].imageGO.SetActive (false);
		}
	}

	/// <summary>
	/// The overlay fades in during the first fadeTime, the image swap happens while the screen is
	/// covered, and then the overlay fades out again.
	/// </summary>
	public IEnumerator ShowImage(StoryImage storyImage)
	{
		if (storyImage.delay != 0) {
			BlockButtons (storyImage.delay);
		}

		yield return new WaitForSeconds (fadeTime);
		HideAllImages ();
		storyImage.imageGO.SetActive(true);
		FadeImagePost.FadeOut (fadeTime);
	}

	void Update()
	{
		if (isSkipBtnDown) {
			skipTimer += Time.deltaTime;
			// With skipHoldDownTime 2, holding for 1 s fills half the bar. The story ends on the
			// first frame where progress exceeds 1.
			float progress = skipTimer / skipHoldDownTime;

			if (progress > 1.0f) {
				skipProgressImage.fillAmount = 1.0f;
				EndAndHideStoryBoard ();
				// Cleared so that EndAndHideStoryBoard is not called again on later frames.
				isSkipBtnDown = false;
			} else {
				skipProgressImage.fillAmount = progress;
			}
		}
	}

	public void StartSkipHold()
	{
		isSkipBtnDown = true;
	}

	public void StopSkipHold()
	{
		isSkipBtnDown = false;
		skipTimer = 0f;
		skipProgressImage.fillAmount = 0f;
	}

	public void EndAndHideStoryBoard()
	{
		Debug.Log ("EndAndHideStoryBoard");
		if (goToMenuOnFinish) {
			FadeImagePost.FadeIn (finishFadeOutTime);
			HideButtons (0.25f);
			Invoke ("FinishStory", finishFadeOutTime + 0.5f);
		}
		else {
			// With the defaults of 3 and 1, the overlay covers the screen by 3 s, StandardFadeOut
			// runs at 3.2 s, and FinishStory runs at 4.5 s.
			FadeImagePost.FadeIn (finishFadeOutTime);
			Invoke ("StandardFadeOut", finishFadeOutTime+0.2f);
			HideButtons (0.25f);
			Invoke ("FinishStory", finishFadeOutTime + finalFadeOutTime + 0.5f);
			StartCoroutine (VolumeDownAndOff (finishFadeOutTime));
		}
	}

	private IEnumerator VolumeDownAndOff(float time)
	{
		if (musicAS == null)
			yield break;
		float timer = 0f;
		while (time > timer) {
			timer += Time.deltaTime;
			// Volume falls linearly from 1 to 0 over time, after which the source is stopped.
			float volume = Mathf.Lerp (1f, 0f, timer / time);
			musicAS.volume = volume;
			yield return null;
		}
		musicAS.Stop ();
	}

	private void StandardFadeOut()
	{
		HideAllImages ();
		BackgroundImage.gameObject.SetActive (false);
		FadeImagePost.FadeOut (finalFadeOutTime);
	}

	protected void FinishStory()
	{
		Finished = true;
		if (goToMenuOnFinish) {
			Invoke ("GoToMenu", goToMenuDelay);
		}
		else {
			container.gameObject.SetActive (false);
		}
	}

	void GoToMenu()
	{
		// Stage 0, level 11 is returned to the menu through the boss controller instead of the
		// pause panel.
		var isBossLvl = GameManager.instance.currentStage == 0 && GameManager.instance.currentLevel == 11;
		if (isBossLvl) {
			FindObjectOfType<BossOneController> ().BackToMenu ();
		}
		else {
			FindObjectOfType<PausePanel> ().BackToMenu (showNextStageAnim);
		}
	}
}
