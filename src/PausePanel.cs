/*
 * Drives the in-level pause overlay and the buttons on it. Escape or the pause button calls Pause,
 * which toggles pause through LevelManager and flips the HUD. The OnPauseToggle callback then
 * shows or hides the panel and fades the blackout. Level callbacks from LevelComponent gate
 * pausing through _canPause: it is set on level start, cleared on finish, cleared a second after a
 * loss outside Endless levels, and cleared for a second after each resume. The remaining methods
 * leave for the main menu, restart the scene or load the next level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PausePanel : LevelComponent
{
    public RectTransform PausePanelContainer;

    public FadeSprite GameAreaBlackout;
    public Animator PauseBackgroundAnimator;
    public Button PauseButton;

    public GameObject sliderSettingPanel;
    public GameObject HUD_Panel;
    public GameObject BossLife_Panel;

    private bool _canPause;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Pause();
        }
    }

    #region GUI flow
    public void Pause()
    {
        if (_canPause)
        {
            FindObjectOfType<LevelManager>().PauseToggle();
            // The toggle runs first and the HUD is flipped after it, so a HUD that is active
            // afterwards means the game has just been resumed.
            HUD_Panel.SetActive(!HUD_Panel.activeInHierarchy);
            if (HUD_Panel.activeInHierarchy)
            {
                PauseBackgroundAnimator.SetTrigger("hide");
                // Pausing stays blocked for 1 s after a resume, the same delay after which
                // PausePanelOff hides the panel.
                LockPauseForTime(1f);
            }
            else
            {
                PauseBackgroundAnimator.SetTrigger("show");
            }
        }
    }

    private void LockPauseForTime(float time)
    {
        _canPause = false;
        // Invoke resolves the method by name, so this string must match the private method below
        // exactly.
        Invoke("AllowPouse", time);
    }

    private void AllowPouse()
    {
        _canPause = true;
    }

    public void BackToMenu(bool showNextStageAnim = false)
    {
        if (GameManager.instance != null)
        {
            GameManager.instance.SetLoadMainMenuParameters(showNextStageAnim, false);
        }
        SceneManager.LoadScene("MainMenu");
        // Time.timeScale is global and carries into the loaded scene, so it is set back to 1 here.
        Time.timeScale = 1;
    }

    public void BackToMenuWithSettings()
    {
        if (GameManager.instance != null)
        {
            GameManager.instance.SetLoadMainMenuParameters(false, true);
        }
        SceneManager.LoadScene("MainMenu");
        Time.timeScale = 1;
    }

    public void RestartLevel()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        Time.timeScale = 1;
        // Deactivates this scene's EventSystem so its UI stops taking input once the reload has
        // been requested.
        FindObjectOfType<EventSystem>().gameObject.SetActive(false);
    }
    #endregion
    #region Game Manager Callbacks
    protected override void OnLevelStart()
    {
        _canPause = true;
    }

    protected override void OnLevelLost()
    {
        if (LevelManager.instance.LevelType != Enums.LevelType.Endless)
        {
            // In Endless levels the pause button stays usable after a loss. Other level types
            // disable it and pausing after 1 s.
            Invoke("DelayedLevelLostInfo", 1f);
        }
        BossLife_Panel.SetActive(false);
        CyferBlat _cyferBlat = FindObjectOfType<CyferBlat>();
        // Requires a CyferBlat in the scene: its panel is reset and its equation panel turned off
        // on every loss.
        _cyferBlat.ResetPanel();
        _cyferBlat.EquationPanelEnabled = false;
        Invoke("TurnOffTopRightPanel", 1f);
    }

    private void DelayedLevelLostInfo()
    {
        PauseButton.interactable = false;
        _canPause = false;
    }

    protected override void OnLevelFinish()
    {
        _canPause = false;
        Invoke("TurnOffTopRightPanel", 1f);
    }

    private void TurnOffTopRightPanel()
    {
        HUD_Panel.SetActive(false);
    }

    protected override void OnPauseToggle(bool paused)
    {
        if (paused)
        {
            // The panel appears at once on pause but is hidden only 1 s after resuming, while the
            // blackout fades out.
            PausePanelContainer.gameObject.SetActive(paused);
        }
        else
        {
            Invoke("PausePanelOff", 1f);
        }
        if (paused)
        {
            GameAreaBlackout.FadeIn();
        }
        else
        {
            GameAreaBlackout.FadeOut();
        }
    }
    #endregion

    public void GoToURL()
    {
        Application.OpenURL("https://feedback.example/game");
    }

    void PausePanelOff()
    {
        PausePanelContainer.gameObject.SetActive(false);
    }

    public void GoToPremiumInMarket()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.Kalkulilo");
    }

    public void LoadNextLevel()
    {
        // In Free builds, nothing happens on level 5. Any other build type, or any other level,
        // advances.
        if (BuildManager.instance.configuration.buildType != Enums.BuildType.Free
            || GameManager.instance.currentLevel != 5)
        {
            GameManager.instance.LoadNextLevel();
            FindObjectOfType<EventSystem>().gameObject.SetActive(false);
        }
    }

    public void LoadMainMenuNewShip()
    {
        // Same gate for ship selection, but Free builds block it on level 6.
        if (BuildManager.instance.configuration.buildType != Enums.BuildType.Free
            || GameManager.instance.currentLevel != 6)
        {
            GameManager.instance.showShipSelection = true;
            BackToMenu(false);
            FindObjectOfType<EventSystem>().gameObject.SetActive(false);
        }

    }
}
