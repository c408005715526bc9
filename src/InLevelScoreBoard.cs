/*
 * Shows the end-of-level score board and reveals the star results in a timed sequence.
 * ShowLevelScoreBoard restores time scale, scales the board in, fades the blackout, copies the
 * HUD's level coin count and picks the next-level or new-ship image. 4.22 s later, StarsAnimation
 * converts point correctness from LevelStatisticsManager into zero to three stars. Each star
 * appears as earned or failed with a sound, 0.25 s apart, and a medal follows when all three are
 * earned with no life lost.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InLevelScoreBoard : LevelComponent
{
    //
    // Public properties
    //

    public GameObject Star1;
    public GameObject Star2;
    public GameObject Star3;
    public GameObject Medal;
    public GameObject Star1_fail;
    public GameObject Star2_fail;
    public GameObject Star3_fail;

    public HUD_Panel hud_panel;

    public Text coinCounterText;

    public FadeSprite GameAreaBlackout;

    public GameObject nextLvlImage;
    public GameObject newShipImage;

    //
    // Private properties
    //

    [SerializeField] private RectTransform _scoreBoardPanel;

    //
    // Private methods
    //

    void GotFirstStar()
    {
        Star1.SetActive(true);
        FxSoundManager.instance.StarFind();
    }

    void GotSecondStar()
    {
        Star2.SetActive(true);
        FxSoundManager.instance.StarFind();
    }

    void GotThirdStar()
    {
        Star3.SetActive(true);
        FxSoundManager.instance.StarFind();
    }

    void FirstStarFail()
    {
        Star1_fail.SetActive(true);
        FxSoundManager.instance.StarFail();
    }

    void SecondStarFail()
    {
        Star2_fail.SetActive(true);
        FxSoundManager.instance.StarFail();
    }

    void ThirdStarFail()
    {
        Star3_fail.SetActive(true);
        FxSoundManager.instance.StarFail();
    }

    void GotMedal()
    {
        Medal.SetActive(true);
        FxSoundManager.instance.FourthStarFind();
    }

    void StarsAnimation()
    {
        LevelStatisticsManager levelStat = FindObjectOfType<LevelStatisticsManager>();

        float levelCorectness   = levelStat.GetLevelPointsCorectness();         // zobrať z levelstatistics
        int lifeCount           = levelStat.GetPlayerLifeLostCount();

        int starCount = 0;

        // The thresholds are strict: a correctness of exactly 0.3 earns no star, 0.61 earns two,
        // and the third star needs exactly 1.
        if (levelCorectness > 0.3f)
        {
            starCount++;
        }

        if (levelCorectness > 0.6f)
        {
            starCount++;
        }

        if (levelCorectness == 1f)
        {
            starCount++;
        }

        // The three slots appear 0, 0.25 and 0.5 s after this call, each as a found or a failed
        // star.
        if (starCount > 0)
        {
            Invoke("GotFirstStar", 0f);
        }
        else
        {
            Invoke("FirstStarFail", 0f);
        }

        if (starCount > 1)
        {
            Invoke("GotSecondStar", 0.25f);
        }
        else
        {
            Invoke("SecondStarFail", 0.25f);
        }


        if (starCount > 2)
        {
            Invoke("GotThirdStar", 0.5f);
            // The medal appears at 1 s and needs all three stars plus no lives lost.
            if (lifeCount == 0)
            {
                Invoke("GotMedal", 1.0f);
            }
        }
        else
        {
            Invoke("ThirdStarFail", 0.5f);
        }
    }

    /// <summary>
    /// Toto robíme kvôli tomu, lebo ak by sme v aktívnom riadku mali aj next, aj new ship, tak by sa next nikdy neukázal.
    /// </summary>
    private void TryUnlockNewShip()
    {
        bool isNewShipInLastLevel = GameManager.instance.IsNewShipAvailable();

        // Afterwards exactly one of the two images is active.
        if (isNewShipInLastLevel)
        {
            nextLvlImage.SetActive(false);
            newShipImage.SetActive(true);
        }
        else
        {
            nextLvlImage.SetActive(true);
            newShipImage.SetActive(false);
        }
    }

    public void ShowLevelScoreBoard()
    {
        // Time scale is set back to 1 so the Invoke delays below, which run on scaled time, fire
        // after a pause.
        Time.timeScale = 1.0f;
        _scoreBoardPanel.gameObject.SetActive(true);

        AspectRatioManager.instance.SetFinishParameters();

        Hashtable parameters = new Hashtable();
        parameters.Add("scale", Vector3.one);
        parameters.Add("time", 2.0f);
        parameters.Add("easetype", iTween.EaseType.easeOutExpo);

        // Scales the panel to full size over 2 s with an exponential ease-out.
        iTween.ScaleTo(_scoreBoardPanel.gameObject, parameters);
        if (GameAreaBlackout != null)
        {
            GameAreaBlackout.FadeIn();
        }

        // Shows only this level's coins from the HUD, not the saved total.
        coinCounterText.text = hud_panel._coinsGot.ToString();

        TryUnlockNewShip();

        // The star sequence starts 4.22 s later, after the 2 s scale-in has ended.
        Invoke("StarsAnimation", 4.22f);
    }
}
