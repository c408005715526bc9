/*
 * Drives the in-level HUD: a coin counter, one icon per special point in the level, a progress bar
 * toward the level end, and a fading stage-and-level caption. OnPrepareLevel fills the counter,
 * sets up the bar, subscribes to the coin and countdown messages, and clones the point icon once
 * per points prefab. Each coin message advances _coinsGot, which InLevelScoreBoard later copies,
 * and a special coin lights the next point icon. FixedUpdate widens the bar as the level-end
 * object's x position moves toward zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HUD_Panel : LevelComponent
{
    //
    // Public properties
    //

    public Sprite PointDisabled;
    public Sprite PointEnabled;

    public Text coinCounterText;    // Text komponent, ktory obsahuje pocet nazbieranych coins

    /// <summary>
    /// The index of the next point icon to light, which also counts the special coins taken.
    /// </summary>
    int _specialPointsGot = 0;
    /// <summary>
    /// Coins earned in this level: a special coin adds GameManager's specialCoinValue, and any
    /// other coin adds 1.
    /// </summary>
    [HideInInspector] public int _coinsGot = 0; // Choď do InLevelScoreboard.cs

    public Animator coinAnimator;

    public GameObject pointPanel;   // panel kde sa budu instancovat prefaby point image
    public GameObject pointImage;   // prefab obsahujuci point image
    public GameObject coinCounter; //panel s pocitadlom coins

    // Progress Bar

    [Header("Level Progress")]
    public RectTransform progressSlider;
    Transform levelEndPrefabTransform;
    /// <summary>
    /// The level end's starting x, against which progress is measured.
    /// </summary>
    float startX;
    bool ShowProgress;
    float barWidth;

    /// <summary>
    /// animTime is the fade-out duration; the fade-in takes half of it.
    /// </summary>
    public float animTime = 1.0f;
    public float visibleTime = 1.0f;

    [Header("Level txt")]
    public Text lvlText;

    //
    // Private properties
    //

    List<Image> _pointImages = new List<Image>();

    //
    // Unity messages, basic initialization
    //

    protected override void OnPrepareLevel()
    {
        // Shows the stored coin total before any coin is collected.
        UpdateCounter();
        PrepareProgressBar();

        Messenger.AddListener<int, Enums.CoinType>(Message.PlayerGotCoin, OnGotCoin);
        Messenger.AddListener(Message.StartCountdown, ShowLevel);

        // Endless mode
        if (LevelManager.instance.LevelType == Enums.LevelType.Endless)
        {
            // Endless runs hide the point icons and skip creating them, but the coin listener
            // above still counts coins.
            pointPanel.gameObject.SetActive(false);
            return;
        }

        int PointsPrefabCount = FindObjectOfType<LevelPrefabManager>().GetPointsPrefabsCount();

        // With no points prefabs, the template icon is destroyed and the list stays empty.
        if (PointsPrefabCount == 0)
        {
            Destroy(pointImage);
            return;
        }

        // The template icon is the first entry, so only count − 1 copies are made, e.g. 3 prefabs
        // give the template plus 2 clones.
        _pointImages.Add(pointImage.GetComponent<Image>());

        for (int i = 1; i < PointsPrefabCount; i++)
        {
            GameObject pointImageCopy = Instantiate(pointImage, pointPanel.transform);
            _pointImages.Add(pointImageCopy.GetComponent<Image>());
        }
    }

    void OnDisable()
    {
        // Leaves the caption fully transparent until the next fade-in.
        lvlText.color = new Color(1, 1, 1, 0);
    }

    //
    // Other logic
    //

    void ShowLevel()
    {
        if (LevelManager.instance.LevelType != Enums.LevelType.Endless)
            StartCoroutine(AnimLvlText());
    }

    IEnumerator AnimLvlText()
    {
        float timer = 0f;
        float halfAnimTime = animTime / 2.0f;

        // Stage and level are stored 0-based and shown 1-based, e.g. stage 0 and level 4 display
        // as "1-5".
        var level = GameManager.instance.currentStage + 1 + "-" + (GameManager.instance.currentLevel + 1);
        var text = LocalizedString.Get(LocalizationMap.Level_Level) + " " + level;
        lvlText.text = text;

        Color transparent = new Color(1, 1, 1, 0);

        while (timer <= halfAnimTime)
        {
            timer += Time.deltaTime;
            // Lerp clamps its parameter at 1, so a timer that overshoots still ends at full white.
            lvlText.color = Color.Lerp(transparent, Color.white, timer / halfAnimTime);
            yield return null;
        }

        yield return new WaitForSeconds(visibleTime);

        timer = 0;

        while (timer <= animTime)
        {
            timer += Time.deltaTime;
            lvlText.color = Color.Lerp(Color.white, transparent, timer / animTime);
            yield return null;
        }
    }

    void PrepareProgressBar()
    {
        // Only normal levels get the bar; any other type hides its parent.
        if (LevelManager.instance.LevelType != Enums.LevelType.Normal)
        {
            progressSlider.parent.gameObject.SetActive(false);
            return;
        }

        barWidth = progressSlider.parent.GetComponent<RectTransform>().sizeDelta.x;

        LevelEnd lvlEnd = GameObject.FindObjectOfType<LevelEnd>();
        if(lvlEnd != null)
            levelEndPrefabTransform = lvlEnd.transform;

        if (levelEndPrefabTransform != null)
        {
            // The bar starts at zero width, and every update keeps a height of 5.
            progressSlider.sizeDelta = new Vector2(0, 5);
            startX = lvlEnd.transform.position.x;
            ShowProgress = true;
        }
        else
        {
            progressSlider.parent.gameObject.SetActive(false);
        }
    }

    void FixedUpdate()
    {
        if (ShowProgress)
        {
            // Progress is 1 − x/startX, e.g. an end that started at x 100 and is now at 25 gives
            // 0.75. It reaches 1 when the end reaches x 0, and updates then stop.
            float progress = 1.0f - levelEndPrefabTransform.position.x / startX;
            if (progress >= 1.0f)
            {
                ShowProgress = false;
            }

            // The width is progress times the parent's width, e.g. 0.75 × 400 = 300.
            progressSlider.sizeDelta = new Vector2(progress * barWidth, 5);
        }
    }

    //
    // On Event methods
    //

    void OnGotCoin(int notUsed, Enums.CoinType coinType)
    {
        AnimateCoinPanel(coinType);

        if (coinType == Enums.CoinType.special)
        {
            if (LevelManager.instance.LevelType != Enums.LevelType.Endless)
            {
                // Icons light in pickup order, using the count of special coins taken so far as
                // the index.
                _pointImages.ElementAt(_specialPointsGot).sprite = PointEnabled;
                AnimateSpecialCoinIcon(_pointImages.ElementAt(_specialPointsGot));
            }

            _specialPointsGot++;
            _coinsGot += GameManager.instance.specialCoinValue;
        }
        else
        {
            _coinsGot++;
        }

        UpdateCounter();
    }

    //
    // Animations
    //

    void AnimateSpecialCoinIcon(Image image)
    {
        iTween.PunchScale(image.gameObject, new Vector3(1.7f, 1.7f, 1.0f), 0.5f);
    }

    public void UpdateCounter()
    {
        // Shows the saved coin total plus the coins earned in this level.
        coinCounterText.text = (GameManager.instance.currentUserProgress.numberOfCoins + _coinsGot).ToString();
    }

    public void AnimateCoinPanel(Enums.CoinType coinType)
    {
        if (coinType == Enums.CoinType.normal)
        {
            coinAnimator.SetTrigger("getCoin");
        }
        else
        {
            coinAnimator.SetTrigger("getCoin");
        }
        
    }
}
