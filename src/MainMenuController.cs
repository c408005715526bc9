/*
 * Runs the main-menu canvas as a singleton that opens and closes panels, slides stage panels
 * sideways, recolours and rotates the background planets, and writes settings changes into the
 * current user's progress. Most transitions are coroutines started through AnimatePanel, Slide,
 * AnimateImageColor and AnimatePlanetRotation, and nothing stops a running one, so several can act
 * on the same object at once. The shared flags stagesSwipeBlocked, animationInProgress and
 * isSelectShipVisible record which overlay is up, and Update reads them so Escape closes the
 * topmost panel first. Awake must run before the rest, because it caches the canvas width and the
 * centre slot that every stage slide uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{
    /// <summary>
    /// Set by Awake to the first instance. Any later copy destroys its own GameObject, so other
    /// scripts reach the menu through this field.
    /// </summary>
    public static MainMenuController instance;

    /// <summary>
    /// Set to true whenever an AnimateFadeOutIn coroutine starts and to false whenever one
    /// finishes. Update ignores Escape while it is true. Because all fades share the flag, the
    /// first fade to end clears it even if others are still running.
    /// </summary>
    bool animationInProgress = false;

    public GameObject eventSystem;

    RectTransform canvasRT;
    /// <summary>
    /// Cached once in Awake from this object's RectTransform and never read again, so a later
    /// change in canvas size does not move the off-screen positions.
    /// </summary>
    float canvasSizeX;

    /// <summary>
    /// A stage panel is parked one whole canvas width to the right of or left of zero. With a
    /// canvas 1080 wide, that is 1080 and -1080.
    /// </summary>
    float rightOutOfScreenPosX;
    float leftOutOfScreenPosX;

    [Header("Panels")]
    public CanvasGroup mainmenuPanel;
    public CanvasGroup selectLevelPanel;
    public Animator settingsPanel;
    public Animator freePanel;
    public CanvasGroup infoPanel;
    public CanvasGroup loadingPanel;
    public GameObject profilPanel;

    public CanvasGroup SelectShipPanel;

    public Animator frontAnimator;
    public Animator titleAnimator;

    public CanvasGroup bonusShipPanel;

    [Header("MainMenu")]
    public Text FreeText;
    
    [Header("Stages")]
    public List<RectTransform> stagesPanel;
    /// <summary>
    /// The Y value shared by all stage slides, so panels only move horizontally.
    /// </summary>
    float stagePanelAnchordPosY;

    /// <summary>
    /// Anchored position of the centre slot that the visible stage panel occupies.
    /// </summary>
    Vector2 midPanelPosition;

    /// <summary>
    /// Index into stagesPanel, planet1_StageColors, planet2_StageColors and planetWholeRotations.
    /// Each of these arrays needs an entry for every stage panel.
    /// </summary>
    int currentStage = 0;
    /// <summary>
    /// Set to true while an overlay such as settings, profile, lock info, bonus ship or statistics
    /// is open. While it is true, ChangeStage only refreshes the arrow buttons.
    /// </summary>
    bool stagesSwipeBlocked = false;

    public List<Text> starCounterText;
    public Button prevStageButton;
    public Button nextStageButton;

    public Color levelUnavailable;
    public Color levelAvailable;

    [Space(10)]
    public CanvasGroup stageLockInfoPanel;
    public Text stageLockInfoText;
    public GameObject coinInfoPanel;
    public GameObject bossInfoPanel;

    [Header("Settings")]
    public Toggle musicTgl;
    public Toggle fxTgl;
    public Toggle fpsTgl;
    /// <summary>
    /// Stays false while ChangeSoundToggles writes saved values into the toggles. Setting isOn can
    /// raise the toggles' change events, and this keeps ChangeSoundSettings from acting on them.
    /// </summary>
    private bool allowChanges = false;
    public Slider gameSpeedSliderDev;
    public Slider gameSpeedSlider;
    /// <summary>
    /// Speed on a 1 to 10 scale, recalculated by both slider handlers and passed into every
    /// UpdateSettings call from this class.
    /// </summary>
    public float gameSpeed = 0;
    public Text gameSpeedText;
    public Slider gameDifficultySlider;
    public LocalizedText gameDifficultyText;
    public Toggle swipeTgl;
    public Toggle swipeAnddragTgl;
    /// <summary>
    /// Movement type kept between SteeringChanged and the next UpdateSettings call.
    /// ChangeSoundToggles reloads it from the user settings.
    /// </summary>
    Enums.PlayerMovementType mainMovementType;

    [Header("SelectShip")]
    public SelectShip selectShip;
    public GameObject SelectShipGO;
    public CanvasGroup shipPanelCG;
    public Image shipGUIImage;
    public Text starsText;
    public LocalizedText shipName;
    public LocalizedText shipDesc;
    public Button prevShipButton;
    public Button nextShipButton;

    [Space(5)]
    public GameObject PricePanel;

    public GameObject priceStarImage;
    public GameObject priceSpecialCoinImage;
    public Text shipStarPrice;

    public LocalizedText shipLvlPrice;

    /// <summary>
    /// True from OpenSelectShip until CloseSelectShip, so Update can route Escape to closing the
    /// ship selection.
    /// </summary>
    bool isSelectShipVisible = false;

    [Space(5)]
    public List<Image> allShipsImages;

    /// <summary>
    /// Set from GetNumbersOfSuperStars each time ship selection opens.
    /// </summary>
    [HideInInspector]
    public int stars;

    [Header("Loading")]
    public Slider loadingSlider;
    public Text percentageText;

    [Header("Background")]
    public Image planet1_Image;
    public Color planet1_MainMenuColor;
    /// <summary>
    /// One colour per stage, read at the currentStage index. The MainMenuColor field is used when
    /// the level panel closes.
    /// </summary>
    public Color[] planet1_StageColors;
    [Space(10)]
    public Image planet2_Image;
    public Image cluds_Image;
    public Color planet2_MainMenuColor;
    public Color[] planet2_StageColors;
    [Space(10)]
    public Image planetWhole_Image;
    /// <summary>
    /// Z-axis angles in degrees, one per stage. Index 0 is also the angle restored when the level
    /// panel closes.
    /// </summary>
    public float[] planetWholeRotations;

    [Header("Buttons")]
    public Button ProfilesButton;
    public Button SettingsButton;
    public Button BuyNowButton;
    public Button EmptyButton;

    [Header("Music")]
    public AudioSource musicAS;

    [Space(10)]
    public float standardAnimTime = 0.5f;

    void Awake()
    {
        // First instance wins; this keeps a single menu controller when the scene holding it is
        // loaded again.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            // The return stops a duplicate from touching the buttons and panels before it is
            // destroyed.
            return;
        }

        // Reads the size from the RectTransform on this same object; sizeDelta.x is the width used
        // for the off-screen positions.
        canvasRT = GetComponent<RectTransform>();
        canvasSizeX = canvasRT.sizeDelta.x;

        rightOutOfScreenPosX = canvasSizeX;
        leftOutOfScreenPosX = -canvasSizeX;


        // currentStage is still 0 here, so the first stage panel's scene position defines both the
        // shared Y and the centre slot. The list must not be empty.
        stagePanelAnchordPosY = stagesPanel[currentStage].anchoredPosition.y;
        midPanelPosition = stagesPanel[currentStage].anchoredPosition;

        if (BuildManager.instance.configuration.buildType == Enums.BuildType.Free)
        {
            ProfilesButton.gameObject.SetActive(false);
            EmptyButton.gameObject.SetActive(true);
        }
        else
        {
            BuyNowButton.gameObject.SetActive(false);
            FreeText.gameObject.SetActive(false);
        }

        // The loading panel starts inactive at alpha 0, so OpenLoadingPanel fades it in from fully
        // transparent.
        CloseLoadingPanel();
    }

    void Start()
    {
        // Music starts if the global music flag is on or the active profile has id 0, whatever
        // that profile's own music setting says.
        if (GameManager.instance.music || GameManager.instance.currentProfil.profilId == 0)
        {
            musicAS.Play();
        }

        // Screens at least twice as wide as they are tall get a fixed 90 by 200 size for all four
        // arrow buttons. For example, 2340 by 1080 gives a ratio of about 2.17, while 1920 by 1080
        // gives 1.78 and keeps the default size.
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        if (aspectRatio >= 2)
        {
            nextStageButton.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 200);
            prevStageButton.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 200);
            nextShipButton.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 200);
            prevShipButton.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 200);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is ignored while a panel fade is running.
            if (animationInProgress)
            {
                return;
            }
            // sceneCount counts loaded scenes. More than one means an additive scene such as
            // StatisticsView is over the menu, and that scene handles its own Escape.
            if(SceneManager.sceneCount > 1)
            {
                return;
            }
           
            // The branches run from the panels that stack highest down to the base views, so one
            // press closes only the topmost. If nothing is open, the application quits.
            if (stageLockInfoPanel.gameObject.activeInHierarchy)
            {
                CloseStageLockInfo();
            }
            else if (bonusShipPanel.gameObject.activeInHierarchy)
            {
                CloseBonusShipPanel();
            }
            else if (settingsPanel.gameObject.activeInHierarchy)
            {
                CloseSettings();
            }
            else if (profilPanel.activeInHierarchy)
            {
                // Inside the profile panel, the add and delete sub-panels close before the panel
                // itself.
                if (ProfilManager.instance.addPanel.activeInHierarchy)
                {
                    ProfilManager.instance.HideAddProfilePanel();
                }
                else if (ProfilManager.instance.deletePanel.activeInHierarchy)
                {
                    ProfilManager.instance.HideDeletePanel();
                }
                else
                {
                    CloseProfilPanel();
                }
            }
            else if (freePanel.gameObject.activeInHierarchy)
            {
                CloseFreePanel();
            }
            else if (selectLevelPanel.alpha == 1f)
            {
                CloseLevelPanel();
            }
            else if (isSelectShipVisible)
            {
                CloseSelectShip();
            }
            else
            {
                Application.Quit();
            }
        }
    }

    #region BonussShipPanel
    public void OpenBonusShipPanel()
    {
        // Stage swiping stays blocked until CloseBonusShipPanel runs.
        stagesSwipeBlocked = true;
        AnimatePanel(bonusShipPanel, true, standardAnimTime);
    }

    public void CloseBonusShipPanel()
    {
        AnimatePanel(bonusShipPanel, false, standardAnimTime);
        stagesSwipeBlocked = false;
        // Closing the bonus panel leads straight into ship selection, which fades the level panel
        // out.
        OpenSelectShip();
    }
    #endregion

    #region LevelPanel

    /// <summary>
    /// Shows level selection at a stage. It fades the panel in after a 0.5 s delay, recolours both
    /// planets, triggers the front and title animators, sets the arrows and refreshes progress,
    /// then snaps the stage panels into place without sliding.
    /// </summary>
    public void OpenLevelPanel(int stageNumber = 0)
    {
        currentStage = stageNumber;

        AnimatePanel(selectLevelPanel, true, standardAnimTime, .5f);
        AnimateImageColor(planet1_Image, planet1_StageColors[stageNumber], standardAnimTime);
        AnimateImageColor(planet2_Image, planet2_StageColors[stageNumber], standardAnimTime, cluds_Image);
        frontAnimator.SetTrigger("play");

        // The title is hidden by trigger only if it is active. After OpenLevelPanelFromOtherScene
        // it is already inactive.
        if (titleAnimator.gameObject.activeInHierarchy)
        {
            titleAnimator.SetTrigger("hide");
        }

        // The next arrow is disabled on the last stage and the previous arrow on the first. With
        // three panels, stage 2 disables next and stage 0 disables previous.
        nextStageButton.interactable = currentStage == stagesPanel.Count - 1 ? false : true;
        prevStageButton.interactable = currentStage == 0 ? false : true;

        UpdatePlayerData();

        InstantStagePanelsSet(stageNumber);

        // The bonus ship panel appears once: the flag is cleared right after opening it. It also
        // sets stagesSwipeBlocked, which affects any ChangeStage call that follows.
        if (GameManager.instance.showBonusShip)
        {
            OpenBonusShipPanel();

            GameManager.instance.showBonusShip = false;
        }
    }
    /// <summary>
    /// Set up first LevelSelect panel
    /// Use when we return from other scene where LevelSelect isnt available
    /// </summary>
    public void OpenLevelPanelFromOtherScene(int stageNumber, bool showNextStage, bool showSettings)
    {
        currentStage = stageNumber;
       
        // The panels snap to the requested stage before OpenLevelPanel runs, so nothing slides in
        // from a stale position.
        InstantStagePanelsSet(stageNumber);

        // With the title inactive, OpenLevelPanel skips its hide trigger, and CloseLevelPanel
        // later reactivates it instead of triggering show.
        titleAnimator.gameObject.SetActive(false);

        // A zero duration skips the lerp loop, and the coroutine's final assignment sets the stage
        // angle at once.
        AnimatePlanetRotation(planetWhole_Image, planetWholeRotations[stageNumber] * Vector3.forward, 0);
        OpenLevelPanel(stageNumber);

        // ChangeStage runs after OpenLevelPanel, so the next stage slides in from the one just
        // placed. If the bonus ship panel opened, swiping is blocked and the call only refreshes
        // the arrows.
        if (showNextStage)
            ChangeStage(1);
        if (showSettings)
            OpenSettings();
    }

    /// <summary>
    /// Instant change stage panel position and color
    /// </summary>
    public void InstantStagePanelsSet(int stageNumber)
    {
        // Each panel is placed by its index relative to currentStage: lower indexes off-screen
        // left, the same index in the centre, higher indexes off-screen right. For example, stage
        // 1 of three puts panel 0 left, 1 centre and 2 right, so later slides start from the
        // correct side.
        currentStage = stageNumber;
        //stages panel
        for (int i = 0; i < stagesPanel.Count; i++)
        {
            if (i < currentStage)
            {
                stagesPanel[i].anchoredPosition = new Vector2(leftOutOfScreenPosX, stagePanelAnchordPosY);
            }
            else if (i == currentStage)
            {
                stagesPanel[i].anchoredPosition = midPanelPosition;
            }
            else
            {
                stagesPanel[i].anchoredPosition = new Vector2(rightOutOfScreenPosX, stagePanelAnchordPosY);
            }
        }
    }

    public void CloseLevelPanel()
    {
        // Clears any swipe block so stage changes work again the next time the panel opens.
        stagesSwipeBlocked = false;

        AnimatePanel(selectLevelPanel, false, standardAnimTime);
        AnimateImageColor(planet1_Image, planet1_MainMenuColor, standardAnimTime);
        AnimateImageColor(planet2_Image, planet2_MainMenuColor, standardAnimTime, cluds_Image);

        // Rotates back to the stage-0 angle over twice the fade time, so the rotation ends after
        // the colour change.
        AnimatePlanetRotation(planetWhole_Image, planetWholeRotations[0] * Vector3.forward, standardAnimTime * 2);


        frontAnimator.SetTrigger("back");

        // An inactive title, left that way by a return from another scene, is simply reactivated.
        // An active one gets the show trigger to play its animation back in.
        if (!titleAnimator.gameObject.activeInHierarchy)
        {
            titleAnimator.gameObject.SetActive(true);
        }

        else
            titleAnimator.SetTrigger("show");
    }

    /// <summary>
    /// Update Gold number
    /// Update GUI of levels: is available/ is not unlocked/ number of earned stars
    /// </summary>
    public void UpdatePlayerData()
    {
        //gold update
        GoldText.text = GameManager.instance.currentUserProgress.numberOfCoins.ToString();

        //for every level update GUI
        for (int i = 0; i < levelPanels.Count; i++)
        {
            // levelPanels[i] is stage i and myList[j] is its level j. Stars for each level come
            // from GetStars(i, j).
            for (int j = 0; j < levelPanels[i].myList.Count; j++)
            {
                levelPanels[i].myList[j].SetStars(GameManager.instance.currentUserProgress.GetStars(i, j));
            }
        }

        // After the level stars, the per-stage totals and the displayed ship are refreshed as
        // well.
        UpdateStarsCounters();

        UpdateShipInfo();
    }

    private void UpdateShipInfo()
    {
        // Ship data is reloaded before the image is picked, so the view matches the latest
        // unlocks.
        SelectShip.instance.LoadShipsInfo();

        for (int i = 0; i < allShipsImages.Count; i++)
        {
            allShipsImages[i].gameObject.SetActive(false);
        }

        // Only the image at selectedShipId stays visible, so that id must be a valid index into
        // allShipsImages.
        allShipsImages[GameManager.instance.currentUserProgress.selectedShipId].gameObject.SetActive(true);
    }

    /// <summary>
    /// Update GUI of stars counters on panel
    /// </summary>
    public void UpdateStarsCounters()
    {
        // Each label shows earned stars over a maximum of three per level for numberOfLevels - 1
        // levels. For example, 17 stars with numberOfLevels 11 gives "17/30". starsPerStage needs
        // at least as many entries as there are labels.
        List<int> starsPerStage = GameManager.instance.currentUserProgress.GetNumberOfStarsPerStage();
        for (int i = 0; i < starCounterText.Count; i++)
        {
            starCounterText[i].text = (starsPerStage[i].ToString() + "/" + ((GameManager.instance.numberOfLevels - 1) * 3));
        }
    }

    /// <summary>
    /// Change stages panel x anchored position to show next panel
    /// </summary>
    public void ChangeStage(int direction)
    {
        if (!stagesSwipeBlocked)
        {
            // A move only happens inside the bounds. Asking for next on the last stage or previous
            // on the first does nothing here.
            if (direction > 0 && currentStage < stagesPanel.Count - 1) //next level
            {
                NextStagePanel(direction);
            }
            else if (direction < 0 && currentStage > 0)
            {
                PrevStagePanel(direction);
            }
        }

        // The arrows are refreshed whether or not a move happened.
        nextStageButton.interactable = currentStage == stagesPanel.Count - 1 ? false : true;
        prevStageButton.interactable = currentStage == 0 ? false : true;
    }

    public void NextStagePanel(int direction)
    {
        // The current panel slides out to the left and the next one comes in from the right.
        // MoveGuiElement makes both wait half of standardAnimTime before moving.
        Slide(stagesPanel[currentStage], stagesPanel[currentStage].anchoredPosition, new Vector2(leftOutOfScreenPosX, stagePanelAnchordPosY), standardAnimTime);
        currentStage += direction;

        // Wraps to the first panel if the index passes the last one. ChangeStage never calls this
        // at the last stage, so this only matters on direct calls.
        if (currentStage > stagesPanel.Count - 1)
        {
            currentStage = 0;
        }
        Slide(stagesPanel[currentStage], new Vector2(rightOutOfScreenPosX, stagePanelAnchordPosY), midPanelPosition, standardAnimTime);

        // The colour change and rotation run for twice the slide time and start at once. With 0.5
        // s, a slide moves from 0.25 s to 0.75 s while the colours finish at 1.0 s.
        AnimateImageColor(planet1_Image, planet1_StageColors[currentStage], standardAnimTime * 2);
        AnimateImageColor(planet2_Image, planet2_StageColors[currentStage], standardAnimTime * 2, cluds_Image);

        AnimatePlanetRotation(planetWhole_Image, planetWholeRotations[currentStage] * Vector3.forward, standardAnimTime * 2);
    }
    public void PrevStagePanel(int direction)
    {
        // Mirror of NextStagePanel: the current panel leaves to the right and the previous one
        // comes in from the left.
        Slide(stagesPanel[currentStage], stagesPanel[currentStage].anchoredPosition, new Vector2(rightOutOfScreenPosX, stagePanelAnchordPosY), standardAnimTime);
        currentStage += direction;

        if (currentStage < 0)
        {
            currentStage = 2;
        }
        Slide(stagesPanel[currentStage], new Vector2(leftOutOfScreenPosX, stagePanelAnchordPosY), midPanelPosition, standardAnimTime);
        AnimateImageColor(planet1_Image, planet1_StageColors[currentStage], standardAnimTime * 2);
        AnimateImageColor(planet2_Image, planet2_StageColors[currentStage], standardAnimTime * 2, cluds_Image);
        
        AnimatePlanetRotation(planetWhole_Image, planetWholeRotations[currentStage] * Vector3.forward, standardAnimTime * 2);
    }

    public void Slide(RectTransform rt, Vector2 startPosition, Vector2 endPosition, float animTime)
    {
        // Each call starts an independent coroutine. A new slide does not stop one already moving
        // the same panel.
        StartCoroutine(MoveGuiElement(rt, startPosition, endPosition, animTime));
    }

    IEnumerator MoveGuiElement(RectTransform rt, Vector2 startPosition, Vector2 EndPosition, float animTime)
    {
        float time = 0f;
        // Movement starts only after half of animTime, so a 0.5 s slide waits 0.25 s and then
        // moves for 0.5 s.
        yield return new WaitForSeconds(animTime * .5f);
        while (time < animTime)
        {
            time += Time.deltaTime;
            // Vector2.Lerp clamps the fraction, so the frame where time passes animTime places the
            // panel exactly on EndPosition.
            rt.anchoredPosition = Vector2.Lerp(startPosition, EndPosition, time / animTime);

            yield return new WaitForEndOfFrame();
        }
    }
    #endregion

    #region StageLockInfo
    public void OpenStageLockInfo(int stage)
    {
        // Blocks stage swiping until CloseStageLockInfo runs.
        stagesSwipeBlocked = true;
        List<int> starsPerStage = GameManager.instance.currentUserProgress.GetNumberOfStarsPerStage();

        // Reads the stage before the locked one, so stage must be 1 or higher.
        int starsOfPrevStage = starsPerStage[stage - 1];
        // Required stars are the threshold fraction of the maximum for one stage. For example, a
        // threshold of 0.7 with numberOfLevels 11 gives RoundToInt(0.7 * 30) = 21, and 15 stars on
        // the previous stage leaves 6 to collect.
        int starsToUnlockNextStage = Mathf.RoundToInt(GameManager.instance.nextStageTreshold * ((GameManager.instance.numberOfLevels - 1) * 3));

        int starsToCollect = starsToUnlockNextStage - starsOfPrevStage;

        // When enough stars are already collected, the coin info is hidden and the boss info panel
        // is shown instead.
        if (starsToCollect > 0)
        {
            coinInfoPanel.SetActive(true);
            bossInfoPanel.SetActive(false);
            stageLockInfoText.text = starsToCollect.ToString();
        }
        else
        {
            coinInfoPanel.SetActive(false);
            bossInfoPanel.SetActive(true);
        }

        AnimatePanel(stageLockInfoPanel, true, standardAnimTime);
    }

    public void CloseStageLockInfo()
    {
        AnimatePanel(stageLockInfoPanel, false, standardAnimTime);
        stagesSwipeBlocked = false;
    }
    #endregion

    #region Settings
    public void OpenSettings()
    {
        stagesSwipeBlocked = true;

        // Cancels a deactivation still pending from a recent CloseSettings. Without this,
        // reopening within a second would have the panel switched off 1 s after the earlier close.
        CancelInvoke("DeactivateSettingsPanel");
        settingsPanel.gameObject.SetActive(true);
        settingsPanel.SetTrigger("show");

        // Toggles and sliders are reloaded from the saved settings every time the panel opens.
        ChangeSoundToggles();
        ChangeSteeringToggles();
    }

    public void CloseSettings()
    {
        // Saves the settings and brings the music in line with them before the panel leaves.
        GameManager.instance.SavePlayerData();
        RefreshAndPlayMusic();
        stagesSwipeBlocked = false;

        // Deactivation is delayed by 1 s so the hide animation can play on a still-active object.
        Invoke("DeactivateSettingsPanel", 1f);
        settingsPanel.SetTrigger("hide");
    }

    void DeactivateSettingsPanel()
    {
        settingsPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Turn off or on sound settings:music, slider
    /// </summary>
    public void ChangeSoundSettings()
    {
        // Returns early while ChangeSoundToggles is loading values.
        if (!allowChanges)
            return;

        // The stored music flag is compared with the toggle, so music is started or stopped only
        // when the toggle actually changed it. All settings are then written together.
        if (!GameManager.instance.currentUserProgress.userSettings.music && musicTgl.isOn)
        {
            musicAS.Play();
        }
        else if (GameManager.instance.currentUserProgress.userSettings.music && !musicTgl.isOn)
        {
            musicAS.Stop();
        }

        GameManager.instance.currentUserProgress.UpdateSettings(fxTgl.isOn, musicTgl.isOn, fpsTgl.isOn, gameSpeed, (int)gameDifficultySlider.value, mainMovementType);
    }

    public void RefreshAndPlayMusic()
    {
        // Uses the saved setting, not the toggle, and acts only when playback differs from it.
        if (!GameManager.instance.currentUserProgress.userSettings.music && musicAS.isPlaying)
        {
            musicAS.Stop();
        }
        else if (GameManager.instance.currentUserProgress.userSettings.music && !musicAS.isPlaying)
        {
            musicAS.Play();
        }
    }

    /// <summary>
    /// Set appropriate value of toggles on sound panel for current user value
    /// </summary>
    public void ChangeSoundToggles()
    {
        // Keeps ChangeSoundSettings from reacting to the assignments below.
        allowChanges = false;
        musicTgl.isOn = GameManager.instance.currentUserProgress.userSettings.music;
        fxTgl.isOn = GameManager.instance.currentUserProgress.userSettings.fx;
        fpsTgl.isOn = GameManager.instance.currentUserProgress.userSettings.fps;
        mainMovementType = GameManager.instance.currentUserProgress.userSettings.movementType;
        float storedGameSpeed = GameManager.instance.currentUserProgress.userSettings.gameSpeed;
        gameDifficultySlider.value = GameManager.instance.currentUserProgress.userSettings.gameDifficulty;
        // The stored speed, kept on a 1 to 10 scale, is mapped into the slider's own range.
        gameSpeedSlider.value = storedGameSpeed.Remap(1, 10, gameSpeedSlider.minValue, gameSpeedSlider.maxValue);

        // Refreshes the difficulty label and gameSpeed. This handler is not guarded by
        // allowChanges, so it also writes settings back through UpdateSettings.
        DifficultySliderValueChanged();

        allowChanges = true;
    }

    public void GameSpeedSliderValueChanged()
    {
        Debug.Log(gameSpeedSlider.value);
        // Reads the dev slider, converts it to the 1 to 10 scale and shows it with one decimal.
        // UpdateSettings is not called here, so the value is stored only by the next handler that
        // writes settings.
        gameSpeed = gameSpeedSliderDev.value.Remap(gameSpeedSliderDev.minValue, gameSpeedSliderDev.maxValue, 1, 10);
        Debug.Log("Difficulty " + gameSpeed);
        gameSpeedText.text = gameSpeed.ToString("0.0");
    }
    public void DifficultySliderValueChanged()
    {
        // The slider value is cast to int, dropping any fraction. A value outside 0 to 2 leaves
        // the label unchanged.
        int gameDifficulty = (int)(gameDifficultySlider.value);
        // gameSpeed is recalculated from the main speed slider, so each difficulty change also
        // stores the current speed.
        gameSpeed = gameSpeedSlider.value.Remap(gameSpeedSlider.minValue, gameSpeedSlider.maxValue, 1, 10);
        Debug.Log("Difficulty " + gameSpeed);
        switch (gameDifficulty)
        {
            case 0:
                gameDifficultyText.LocalizationId = LocalizationMap.MainMenu_Normal;
                break;

            case 1:
                gameDifficultyText.LocalizationId = LocalizationMap.MainMenu_Hard;
                break;

            case 2:
                gameDifficultyText.LocalizationId = LocalizationMap.MainMenu_Expert;
                break;
        }

        GameManager.instance.currentUserProgress.UpdateSettings(fxTgl.isOn, musicTgl.isOn, fpsTgl.isOn, gameSpeed, (int)gameDifficultySlider.value, mainMovementType);
    }

    /// <summary>
    /// Set appropriate value of toggles on movement panel for current user value
    /// </summary>
    public void ChangeSteeringToggles()
    {
        // A movement type other than these two leaves both toggles as they were.
        if (GameManager.instance.currentUserProgress.userSettings.movementType == Enums.PlayerMovementType.standard)
        {
            swipeTgl.isOn = true;
            swipeAnddragTgl.isOn = false;
        }
        else if (GameManager.instance.currentUserProgress.userSettings.movementType == Enums.PlayerMovementType.swipeAndTap)
        {
            swipeTgl.isOn = false;
            swipeAnddragTgl.isOn = true;
        }
    }

    /// <summary>
    /// Set player movement system
    /// </summary>
    /// <param name="type">0-standard movement, 1-swipe and tap</param>
    public void SteeringChanged(int type)
    {
        // A type other than 0 or 1 keeps the previous movement type, but the settings are still
        // written.
        switch (type)
        {
            case 0:
                {
                    mainMovementType = Enums.PlayerMovementType.standard;
                    break;
                }
            case 1:
                {
                    mainMovementType = Enums.PlayerMovementType.swipeAndTap;
                    break;
                }
        }

        GameManager.instance.currentUserProgress.UpdateSettings(fxTgl.isOn, musicTgl.isOn, fpsTgl.isOn, gameSpeed, (int)gameDifficultySlider.value, mainMovementType);
    }
    #endregion

    #region FreePanel
    public void OpenFreePanel()
    {
        // Works like OpenSettings, but only the sound toggles are reloaded.
        stagesSwipeBlocked = true;
        freePanel.gameObject.SetActive(true);
        freePanel.SetTrigger("show");

        ChangeSoundToggles();
    }

    public void CloseFreePanel()
    {
        stagesSwipeBlocked = false;
        // Deactivates after 1 s, like CloseSettings, so the hide animation can finish.
        Invoke("DeactivateFreePanel", 1f);
        freePanel.SetTrigger("hide");
    }

    void DeactivateFreePanel()
    {
        freePanel.gameObject.SetActive(false);
    }


    //Go to FB mobile page
    public void GoToFacebook()
    {
        // Opens the native app through its URL scheme when the helper reports the app is
        // installed, otherwise the web page in the browser. The next three methods follow the same
        // pattern.
        if (PlatformDependendHelper.CheckPackageAppIsPresent(PopularApps.Facebook))
            Application.OpenURL("fb://page/000000000000000");
        else
            Application.OpenURL("https://web.facebook.com/samplestudio.games/");

    }

    //Go to YT lastest upload
    public void GoToYouTube()
    {

        if (PlatformDependendHelper.CheckPackageAppIsPresent(PopularApps.Youtube))
            Application.OpenURL("vnd.youtube://VIDEO_ID");
        else
            Application.OpenURL("https://www.youtube.com/channel/CHANNEL_ID/featured?disable_polymer=1");
    }

    public void GoToTwitter()
    {
        if (PlatformDependendHelper.CheckPackageAppIsPresent(PopularApps.Twitter))
            Application.OpenURL("twitter://user?screen_name=samplestudio_games");
        else
            Application.OpenURL("https://twitter.com/samplestudio_games");
    }

    public void GoToInstagram()
    {
        if (PlatformDependendHelper.CheckPackageAppIsPresent(PopularApps.Instagram))
            Application.OpenURL("instagram://user?username=samplestudio");
        else
            Application.OpenURL("https://www.instagram.com/samplestudio/?hl=en");
    }

    public void GoToWebsite()
    {
        Application.OpenURL("http://samplestudio.example/");
    }

    public void GoToSubscribe()
    {
        Application.OpenURL("http://subscribe.samplestudio.example/");
    }
    #endregion

    #region INFO panel

    public void OpenInfo()
    {
        // Free builds show the free panel instead of statistics.
        if (BuildManager.instance.configuration.buildType == Enums.BuildType.Free)
        {
            OpenFreePanel();
            return;
        }
        stagesSwipeBlocked = true;
        // The statistics scene loads on top of the menu. This makes SceneManager.sceneCount
        // greater than one, and Update then ignores Escape.
        SceneManager.LoadScene("StatisticsView", LoadSceneMode.Additive);
        // The handler clears the swipe block when that scene unloads.
        SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;
    }

    private void SceneManager_sceneUnloaded(Scene scene)
    {
        if (scene.name == "StatisticsView")
        {
            // The handler removes itself, so each OpenInfo adds and removes exactly one
            // subscription. Unloads of other scenes are ignored.
            SceneManager.sceneUnloaded -= SceneManager_sceneUnloaded;
            OnCloseInfo();
        }
    }

    public void OnCloseInfo()
    {
        stagesSwipeBlocked = false;
    }
    #endregion

    #region ProfilPanel
    public void OpenProfilPanel()
    {
        stagesSwipeBlocked = true;
        // Visibility is handled by ProfilManager. This class only blocks stage swipes while it is
        // open.
        ProfilManager.instance.ShowProfilePanel();
    }

    public void CloseProfilPanel()
    {
        stagesSwipeBlocked = false;
        ProfilManager.instance.HideProfilPanel();
    }

    #endregion

    #region SelectShip

    public void OpenSelectShipFromOtherScene()
    {
        // With the title inactive and fromLvl set to true, OpenSelectShip skips the front
        // animator's back trigger.
        titleAnimator.gameObject.SetActive(false);
        OpenSelectShip(true);
    }

    public void OpenSelectShip(bool fromLvl = false)
    {
        stars = GameManager.instance.currentUserProgress.GetNumbersOfSuperStars();
        // The maximum is two stars per level for numberOfLevels - 1 levels. For example,
        // numberOfLevels 11 gives a total of 20.
        int allStars = 2 * (GameManager.instance.numberOfLevels - 1);
        isSelectShipVisible = true;
        // The level panel fades out while the ship panel fades in, both over standardAnimTime.
        AnimatePanel(selectLevelPanel, false, standardAnimTime);
        AnimatePanel(SelectShipPanel, true, standardAnimTime);

        // Profiles and settings are disabled while a ship is being chosen, and CloseSelectShip
        // enables them again.
        ProfilesButton.interactable = false;
        SettingsButton.interactable = false;

        SelectShipGO.SetActive(true);

        if (!fromLvl)
        {
            frontAnimator.SetTrigger("back");
        }

        selectShip.ActivateNewSelectShip();
        SetStarsText(stars, allStars);
    }

    public void CloseSelectShip()
    {
        // Stops the ship animation before its GameObject is deactivated below.
        selectShip.StopAnim();
        AnimatePanel(selectLevelPanel, true, standardAnimTime);
        AnimatePanel(SelectShipPanel, false, standardAnimTime);
        frontAnimator.SetTrigger("play");

        ProfilesButton.interactable = true;
        SettingsButton.interactable = true;

        SelectShipGO.SetActive(false);
        isSelectShipVisible = false;

        // Refreshes progress so the level view shows the newly selected ship image.
        UpdatePlayerData();
    }

    /// <summary>
    /// Swiping mechanism to choose ship
    /// </summary>
    /// <param name="dir">-1:left, 1:right</param>
    public void SwipeShip(int dir)
    {
        // Any value other than -1 counts as a right swipe.
        if (dir == -1) //left
        {
            selectShip.SwipeLeft();
        }
        else        //right
        {
            selectShip.SwipeRight();
        }
    }

    /// <summary>
    /// Update ship numbers which indicates how many levels where ended and how many stars were earned
    /// </summary>
    public void SetStarsText(int stars, int allStars)
    {
        starsText.text = stars + "/" + allStars;
    }

    /// <summary>
    /// Select fade effect
    /// </summary>
    public void SetShipInfo(ShipInfo shipInfo, bool isUnlocked)
    {
        // Each half of the fade lasts 0.2 s.
        StartCoroutine(ChangeShipInfo(shipInfo, 0.2f, isUnlocked));
    }

    IEnumerator ChangeShipInfo(ShipInfo shipInfo, float animTime, bool isUnlocked)
    {
        float timer = 0f;

        //fade out panel
        while (timer < animTime)
        {
            float tmp = Mathf.Lerp(1f, 0f, timer / animTime);
            shipPanelCG.alpha = tmp;

            timer += Time.deltaTime;
            yield return null;
        }

        //set new info
        if (isUnlocked)
        {
            shipName.gameObject.SetActive(true);
            shipDesc.gameObject.SetActive(true);
            PricePanel.SetActive(false);
        }
        else
        {
            shipName.gameObject.SetActive(false);
            shipDesc.gameObject.SetActive(false);
            PricePanel.SetActive(true);
        }

        shipDesc.LocalizationId = shipInfo.description.LocalizationId;
        shipName.LocalizationId = shipInfo.shipName.LocalizationId;
        // The new content is written while the panel is fully faded out.
        ChangeShipInfoGUI(shipInfo);

        timer = 0f;

        //fade in panel
        while (timer < animTime)
        {
            float tmp = Mathf.Lerp(0f, 1f, timer / animTime);
            shipPanelCG.alpha = tmp;

            timer += Time.deltaTime;
            yield return null;
        }
        // Forces full opacity, because the last loop frame stays slightly below 1.
        shipPanelCG.alpha = 1;
        yield break;
    }

    /// <summary>
    /// Set unlock price info of ship on select ship panel
    /// </summary>
    void ChangeShipInfoGUI(ShipInfo shipInfo)
    {
        // Star and special-coin prices share the same text and differ only in their icon. LevelEnd
        // and OtherEvent show a localised unlock description. Any other unlock method leaves the
        // panel as it was.
        if (shipInfo.unlockMethod == Enums.UnlockMethod.Stars)
        {
            priceStarImage.gameObject.SetActive(true);
            priceSpecialCoinImage.gameObject.SetActive(false);
            shipStarPrice.gameObject.SetActive(true);
            shipLvlPrice.gameObject.SetActive(false);

            shipStarPrice.text = shipInfo.starPriceUnlock.ToString();
        }
        else if (shipInfo.unlockMethod == Enums.UnlockMethod.SpecialCoins)
        {
            priceStarImage.gameObject.SetActive(false);
            priceSpecialCoinImage.gameObject.SetActive(true);
            shipStarPrice.gameObject.SetActive(true);
            shipLvlPrice.gameObject.SetActive(false);

            shipStarPrice.text = shipInfo.specialCoinPriceUnlock.ToString();
        }
        else if (shipInfo.unlockMethod == Enums.UnlockMethod.LevelEnd)
        {
            priceStarImage.gameObject.SetActive(false);
            priceSpecialCoinImage.gameObject.SetActive(false);
            shipStarPrice.gameObject.SetActive(false);
            shipLvlPrice.gameObject.SetActive(true);

            shipLvlPrice.LocalizationId = shipInfo.unlockDescription.LocalizationId;
        }
        else if (shipInfo.unlockMethod == Enums.UnlockMethod.OtherEvent)
        {
            priceStarImage.gameObject.SetActive(false);
            priceSpecialCoinImage.gameObject.SetActive(false);
            shipStarPrice.gameObject.SetActive(false);
            shipLvlPrice.gameObject.SetActive(true);

            shipLvlPrice.LocalizationId = shipInfo.unlockDescription.LocalizationId;
        }
    }
    #endregion

    #region Exit
    public void GoToURL()
    {
        Application.OpenURL("http://www.samplestudio.example/");
    }

    public void GoToSurvey()
    {
        Application.OpenURL("http://feedback.samplestudio.example/");
    }

    public void ExitGame()
    {
        Application.Quit();
    }
    #endregion

    #region LoadingPanel
    public void OpenLoadingPanel()
    {
        // Does nothing if no loading panel is assigned.
        if (loadingPanel != null)
        {
            // Disabling the event system blocks all UI input while loading.
            eventSystem.SetActive(false);
            loadingPanel.gameObject.SetActive(true);
            // Both fades use a quarter of standardAnimTime, so the switch is quicker than other
            // panel changes.
            AnimatePanel(loadingPanel, true, standardAnimTime / 4);
            AnimatePanel(selectLevelPanel, false, standardAnimTime / 4);
            UpdateLoadingPanel(0);
        }
    }

    public void CloseLoadingPanel()
    {
        // Hides the panel at once, with no fade.
        loadingPanel.gameObject.SetActive(false);
        loadingPanel.alpha = 0f;
    }

    internal void UpdateLoadingPanel(float progress)
    {
        loadingSlider.value = progress;
        if (percentageText != null)
            percentageText.text = (Mathf.CeilToInt(progress * 100)).ToString() + "%";
    }
    #endregion

    #region Animations
    void AnimatePanel(CanvasGroup cg, bool show, float animTime, float delay = 0)
    {
        // The coroutine runs on this MonoBehaviour, so it stops if this object is disabled.
        StartCoroutine(AnimateFadeOutIn(cg, show, animTime, delay));
    }

    IEnumerator AnimateFadeOutIn(CanvasGroup cg, bool show, float animTime, float delay)
    {
        float time = 0;
        animationInProgress = true;
        float startAlpha;
        float endAlpha;

        if (show)
        {
            // A panel being shown is activated before the delay. Its alpha only starts changing
            // after the delay has passed.
            cg.gameObject.SetActive(true);
            startAlpha = 0f;
            endAlpha = 1f;
        }
        else
        {
            startAlpha = 1f;
            endAlpha = 0f;
        }

        if (delay != 0)
            yield return new WaitForSeconds(delay);

        // Mathf.Lerp clamps the fraction, so the overshooting last frame lands exactly on
        // endAlpha. A zero animTime skips the loop and leaves alpha as it was.
        while (time < animTime)
        {
            time += Time.deltaTime;
            cg.alpha = Mathf.Lerp(startAlpha, endAlpha, time / animTime);
            yield return new WaitForEndOfFrame();
        }

        // A hidden panel is deactivated only after its fade ends, so it can still catch input
        // until then.
        if (!show)
            cg.gameObject.SetActive(false);

        animationInProgress = false;
    }

    void AnimateImageColor(Image image, Color endColor, float animTime, Image image2 = null)
    {
        StartCoroutine(AnimateImageColorCoroutine(image, endColor, animTime, image2));
    }

    IEnumerator AnimateImageColorCoroutine(Image image, Color endColor, float animTime, Image image2)
    {

        float time = 0;
        // Starts from the current colour, so a recolour that interrupts another continues from
        // wherever the first one reached.
        Color startColor = image.color;

        while (time < animTime)
        {
            time += Time.deltaTime;

            Color tmpColor = Color.Lerp(startColor, endColor, time / animTime);
            image.color = tmpColor;
            // The optional second image receives the same colour on every frame. The clouds follow
            // planet 2 this way.
            if (image2 != null)
                image2.color = tmpColor;

            yield return new WaitForEndOfFrame();
        }
    }

    void AnimatePlanetRotation(Image image, Vector3 endRotation, float animTime)
    {
        StartCoroutine(AnimatePlanetRotationCoroutine(image, endRotation, animTime));
    }

    IEnumerator AnimatePlanetRotationCoroutine(Image image, Vector3 endRotation, float animTime)
    {
        float time = 0;
        Vector3 startRotation = image.rectTransform.localRotation.eulerAngles;

        while (time < animTime)
        {
            time += Time.deltaTime;
            // Quaternion.Lerp takes the shortest arc between the start and end angles.
            Quaternion tmpRotation = Quaternion.Lerp(Quaternion.Euler(startRotation), Quaternion.Euler(endRotation), time / animTime);
            image.rectTransform.localRotation = tmpRotation;
            yield return new WaitForEndOfFrame();
        }
        // The final assignment sets the exact angle even when animTime is 0 and the loop never
        // runs.
        image.rectTransform.localRotation = Quaternion.Euler(endRotation);
    }
    #endregion

    /// <summary>
    /// Unity cannot serialise a list of lists directly. Wrapping each inner list lets the inspector
    /// hold one level list per stage for UpdatePlayerData.
    /// </summary>
    [System.Serializable]
    public class ListWrapper
    {
        public List<SingleLevelPanel> myList;
    }

    [Space(20)]
    [SerializeField]
    public List<ListWrapper> levelPanels;
    /// <summary>
    /// Shows the current user's coin count, set by UpdatePlayerData.
    /// </summary>
    public Text GoldText;
}
