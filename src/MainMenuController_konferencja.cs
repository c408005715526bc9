/*
 * Runs a carousel of full-width image panels on this canvas and offers two buttons that quit the
 * app or load a level. Awake moves every panel just past the right edge and puts the first one on
 * screen. NextImage and PrevImage slide the current panel out and its neighbour in, wrapping at
 * either end. Each step also makes the arrow buttons non-interactable for hideTime and fades the
 * button panel out and back in. All of these share currentImageIndex and the off-screen X
 * positions, which Awake computes once from the canvas width.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuController_konferencja : MonoBehaviour
{
    [Header("Next/Prev buttons")]
    public Button nextBtn;
    public Button prevBtn;
    public float hideTime;

    [Header("GUI elements")]
    public float slideTime = 2;
    public float buttonsTime = 2;
    public CanvasGroup buttonPanelCG;
    public List<RectTransform> imagePanels;

    private RectTransform canvasRT;
    private float canvasSizeX;
    private float rightOutOfScreenPosX;
    private float leftOutOfScreenPosX;
    private int currentImageIndex;

    private void Awake()
    {
        canvasRT = GetComponent<RectTransform>();
        // Off-screen positions sit one canvas width either side of centre; a 1080-wide canvas
        // gives 1080 on the right and -1080 on the left.
        canvasSizeX = canvasRT.sizeDelta.x;
        rightOutOfScreenPosX = canvasSizeX;
        leftOutOfScreenPosX = -canvasSizeX;
        for (int i = 0; i < imagePanels.Count; i++)
        {
            imagePanels[i].anchoredPosition = new Vector2(canvasSizeX, imagePanels[i].anchoredPosition.y);
        }
        // Only the first panel starts centred, so currentImageIndex starting at 0 matches what is
        // on screen.
        imagePanels[0].anchoredPosition = new Vector2(0, imagePanels[0].anchoredPosition.y);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void StartTestLevel(int diff)
    {
        // The chosen difficulty reaches the next scene only through PlayerPrefs under the
        // "Difficulty" key.
        PlayerPrefs.SetInt("Difficulty", diff);
        SceneManager.LoadScene("Level03");
    }

    #region GUI movement
    public void NextImage()
    {
        StartCoroutine(HideArrowButtonsForTime());
        // The outgoing panel leaves to the left from wherever it is now. The incoming panel starts
        // from the right edge, so both travel leftwards.
        Slide(imagePanels[currentImageIndex], imagePanels[currentImageIndex].anchoredPosition, new Vector2(leftOutOfScreenPosX, imagePanels[currentImageIndex].anchoredPosition.y), slideTime);
        currentImageIndex += 1;
        // Wraps past the end, so with 3 panels, index 2 advances to 0.
        if (currentImageIndex > imagePanels.Count - 1)
        {
            currentImageIndex = 0;
        }
        Slide(imagePanels[currentImageIndex], new Vector2(rightOutOfScreenPosX, imagePanels[currentImageIndex].anchoredPosition.y), Vector2.zero, slideTime);
        AnimateButtons(buttonsTime);
    }

    public void PrevImage()
    {
        StartCoroutine(HideArrowButtonsForTime());
        Slide(imagePanels[currentImageIndex], imagePanels[currentImageIndex].anchoredPosition, new Vector2(rightOutOfScreenPosX, imagePanels[currentImageIndex].anchoredPosition.y), slideTime);
        currentImageIndex -= 1;
        if (currentImageIndex < 0)
        {
            currentImageIndex = imagePanels.Count - 1;
        }
        // Mirrors NextImage: the outgoing panel exits right and the incoming one enters from the
        // left edge.
        Slide(imagePanels[currentImageIndex], new Vector2(leftOutOfScreenPosX, imagePanels[currentImageIndex].anchoredPosition.y), Vector2.zero, slideTime);
        AnimateButtons(buttonsTime);
    }

    public void Slide(RectTransform rt, Vector2 startPosition, Vector2 endPosition, float animTime)
    {
        StartCoroutine(MoveGuiElement(rt, startPosition,endPosition, animTime));
    }

    IEnumerator MoveGuiElement(RectTransform rt, Vector2 startPosition, Vector2 EndPosition, float animTime)
    {
        float time = 0;
        // Movement starts only after half of animTime. With slideTime 2, a panel waits 1 s and
        // then moves until 3 s.
        yield return new WaitForSeconds(animTime / 2);
        while (time < animTime)
        {
            time += Time.deltaTime;
            // On the last frame, time can overshoot animTime, but Lerp clamps t to 1, so the panel
            // lands exactly on EndPosition.
            rt.anchoredPosition = Vector2.Lerp(startPosition, EndPosition, (time / animTime));
            yield return new WaitForEndOfFrame();
        }
    }

    public void AnimateButtons(float animTime)
    {
        StartCoroutine(AnimateButtonsFadeOutIn(animTime));
    }

    IEnumerator AnimateButtonsFadeOutIn(float animTime)
    {
        float time = 0;
        float halfTime = animTime / 2;
        while (time < halfTime)
        {
            time += Time.deltaTime;
            // Fade-out runs over the first half of animTime. With buttonsTime 2, the panel is
            // invisible by about 1 s.
            buttonPanelCG.alpha = Mathf.Lerp(1f, 0f, (time / halfTime));
            yield return new WaitForEndOfFrame();
        }
        time = 0;
        // After a pause of 1.5 × animTime, the fade-in runs over the full animTime. With
        // buttonsTime 2, the panel stays hidden until 4 s and is fully back by 6 s.
        yield return new WaitForSeconds(animTime * 3 / 2);
        while (time < animTime)
        {
            time += Time.deltaTime;
            buttonPanelCG.alpha = Mathf.Lerp(0f, 1f, (time / animTime));
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator HideArrowButtonsForTime()
    {
        // Clicks on the arrows are ignored for hideTime, which keeps a new slide from starting
        // while that window lasts.
        nextBtn.interactable = false;
        prevBtn.interactable = false;
        yield return new WaitForSeconds(hideTime);
        nextBtn.interactable = true;
        prevBtn.interactable = true;
    }
    #endregion
}
