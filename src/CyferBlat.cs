/*
 * Drives a cockpit display of the digits 1 to 9, some of them hidden, plus an equation panel that
 * shows numbers, sums, differences, warning images and a countdown. The static instance field
 * keeps one instance. Start subscribes to the format-area and tower-passed messages and builds
 * parallel lists from the panel children, in child order, so child n holds digit n+1. Each format
 * change or passed tower picks a new set of hidden digits, animates them out one after another,
 * and tells AboveNumberPanel which digits stay visible.
 */
using System.Collections;
using System.Linq;
using static Enums;
using UnityEngine;
using UnityEngine.UI;

public class CyferBlat : LevelComponent {
    public static CyferBlat instance;
    public enum PanelType
    {
        Numeric,
        Images
    }
    [Header("Panel settings")]
    
    public PanelType VisiblePanel;
    public bool EquationPanelEnabled;
    
    [Header("Number panel")]
    public Color NumberFontColor = Color.white;
    public Color HighlightNumberFontColor = Color.white;
    public Font NumberFont;
    public Sprite NumberBackgroundImage;
    public Sprite[] Images = new Sprite[9];
    public bool NumberBackgroundEnabled = true;
    [Header("Equation panel")]
    public int EquationFontSize = 180;
    public Color EquationFontColor = Color.grey;
    public Font EquationFont;
    public AnimationCurve showEquationAnim;
    public float showEquationAnimTime = 0.5f;
    public AnimationCurve hideEquationAnim;
    public float hideEquationAnimTime = 0.2f;
    public GameObject EquationPanel;
    public Animator EquationFrame;
    public Animator CorrectAnswerCheckbox;
    GameObject _equationPanel;
    Image _warningPanel;
    Text _equationText;

    [Header("Hide Anim")]  
    public ParticleSystem sparksPS;
    public AnimationCurve animCurve;
    public Color blinkColor;
    public Color standardColor;
    
    

    [Range(0, 100)] [Header("Gameplay")] public int HideNumberChance = 70;
    public float hideAnimTime = 0.5f;
    public float nextAnimDelay = 0.3f;
    public float colorTime = 0.1f;

    [Header("Cockpit")] public MeshRenderer CockpitModel;

    [Space(10)]
    [Range(0, 9)] 
    public int HiddenNumbers;
    [Space(10)] 
    GameObject _numberPanel;
    GameObject _imagePanel;
    System.Random rand;
    /// <summary>
    /// Counts PlayerPassedTower messages and indexes ObstaclesManager.instance.CubesPositions.
    /// Before any tower the entry at 0 is used, and after the first tower the entry at 1.
    /// </summary>
    int _towersPassed = 0;
    
    System.Collections.Generic.List<Text> _numberTexts;
    private System.Collections.Generic.List<Image> _imageComponent;
    System.Collections.Generic.List<Image> _numberBackgorund;

    /// <summary>
    /// Keeps the first instance. A later one destroys its whole GameObject.
    /// </summary>
    void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            Destroy(this.gameObject);
        }
    }
    /// <summary>
    /// The cockpit material follows the player's current ship on each level.
    /// </summary>
    protected override void OnPrepareLevel()
    {
        CockpitModel.material = PlayerController.instance.CurrentShip.CockpitMaterial;
    }

    void Start()
    {
        Messenger.AddListener<CyferBlatFormatArea>(Message.PlayerEneteredFormatArea, ChangeFormatOnDisplay);
        Messenger.AddListener(Message.PlayerPassedTower, OnPlayerPassedTower);
        StartGUI();
    }
    
    void StartGUI()
    {
        rand = new System.Random();
        _numberTexts = new System.Collections.Generic.List<Text>();
        _imageComponent = new System.Collections.Generic.List<Image>();
        _numberBackgorund = new System.Collections.Generic.List<Image>();
        _numberPanel = transform.Find("NumberPanel").gameObject;
        _imagePanel = transform.Find("ImagePanel").gameObject;
        _equationPanel = EquationPanel;
        _warningPanel = EquationPanel.GetComponentInChildren<Image>();


        if (_numberPanel.activeSelf)
        {
            foreach (var text in _numberTexts)
            {
                text.color = NumberFontColor;
            }
        }

        // SwitchInvisible and the hide animation index these lists from 0 to 8. NumberPanel
        // therefore needs at least nine children, each with a Text and an Image on it or below it.
        foreach (Transform child in _numberPanel.transform)
        {
            var textComponent = child.gameObject.GetComponent<Text>();
            var image = child.GetComponentInChildren<Image>();
            _numberBackgorund.Add(image);
            image.enabled = NumberBackgroundEnabled;
            _numberTexts.Add(textComponent);
            if(NumberFont != null)
            {
                textComponent.font = NumberFont;
            }          
            textComponent.color = NumberFontColor;
        }

        var instanceNumber = 0;
        foreach (Transform child in _imagePanel.transform)
        {
            var imageComponent = child.gameObject.GetComponent<Image>();
            _imageComponent.Add(imageComponent);
            // Children are matched to Images in order, so ImagePanel must not have more children
            // than Images has entries.
            imageComponent.sprite = Images[instanceNumber];
            instanceNumber++;
        }

        _equationText = _equationPanel.GetComponent<Text>();
        if (EquationFont != null)
            _equationText.font = EquationFont;
        _equationText.color = EquationFontColor;
        _equationText.fontSize = EquationFontSize;
        
    }
    public void SwitchNumber(int newNumber)
    {
        SwitchInvisible();
    }

    public void SetCorrectAnswerOnPanel()
    {
        CorrectAnswerCheckbox.SetBool("Show", true);
    }
    public void SetWarningImageOnPanel(Sprite sprite, float visibilityTime)
    {
        SetWarningImageOnPanel(sprite);
        // This overload also schedules HardResetPanel by name, which clears the panel and hides
        // the frame after visibilityTime seconds.
        Invoke("HardResetPanel", visibilityTime);
    }

    public void SetWarningImageOnPanel(Sprite sprite)
    {
        ResetPanel();
        // Stopping by name works because the blink is also started by name. A new warning
        // therefore replaces a running blink instead of overlapping it.
        StopCoroutine("WarningImageBlink");
        StartCoroutine("WarningImageBlink", sprite);
    }

    IEnumerator WarningImageBlink(Sprite sprite)
    {
        var blinkTime = 2.0f;
        var timer = 0.0f;
        var blinkRate = 0.1f;
        ShowEquationFrame();
        yield return new WaitForSeconds(0.1f);
        _warningPanel.sprite = sprite;
        _warningPanel.color = Color.white;
        // Each pass hides and then shows the image 0.1 seconds apart. About ten flickers fill the
        // two seconds, and the image ends visible.
        while (timer < blinkTime)
        {
            yield return new WaitForSeconds(blinkRate);
            timer += blinkRate;
            _warningPanel.enabled = false;
            yield return new WaitForSeconds(blinkRate);
            timer += blinkRate;
            _warningPanel.enabled = true;
        }
    }

    public void SetNumberOnPanel(int number)
    {
        ResetPanel();
        _equationText.text = number.ToString();
        StartCoroutine("ShowEquationPanel");
    }

    public EquationType SetEquationOnPanel(int number)
    {
        ResetPanel();
        var equationType = generateNewEquation(number);
        StartCoroutine("ShowEquationPanel");
        return equationType;

    }
    public void ResetPanel()
    {
        // Clears the text, makes the warning image fully transparent and hides the tick, but
        // leaves the frame shown. HardResetPanel also hides the frame.
        _equationText.text = string.Empty;
        _warningPanel.sprite = null;
        _warningPanel.color = new Color(1, 1, 1, 0);
        CorrectAnswerCheckbox.SetBool("Show", false);
    }

    public void HardResetPanel()
    {
        ResetPanel();
        HideEquationFrame();
    }

    public void ShowEquationFrame()
    {
        if (EquationFrame != null)
        {
            EquationFrame.SetBool("Hidden", false);
        }
    }

    public void HideEquationFrame()
    {
        if (EquationFrame != null)
        {
            EquationFrame.SetBool("Hidden", true);
        }
    }

    IEnumerator ShowEquationPanel()
    {
        var timer = 0f;
        while (timer < showEquationAnimTime)
        {
            // The curve value is divided by 10, so a curve value of 1 gives scale 0.1. The loop
            // stops before the end time, so the final scale is the last sampled value, not the
            // curve at 1.
            var newScale = showEquationAnim.Evaluate(timer / showEquationAnimTime) / 10;
            EquationPanel.transform.localScale = new Vector3(newScale, newScale, newScale);
            timer += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator HideEquationPanel()
    {
        var timer = 0f;
        while (timer < hideEquationAnimTime)
        {
            var newScale = hideEquationAnim.Evaluate(timer / hideEquationAnimTime) / 10;
            EquationPanel.transform.localScale = new Vector3(newScale, newScale, newScale);
            timer += Time.deltaTime;
            yield return null;
        }
        // After shrinking, the text and warning image are cleared the same way as in ResetPanel.
        _equationText.text = string.Empty;
        _warningPanel.sprite = null;
        _warningPanel.color = new Color(1, 1, 1, 0);
    }
    
    public void HighlightNumber(int number)
    {
        // Digits are 1-based and stored at index number - 1, so only numbers 1 to 9 are in range.
        _numberTexts.ElementAt(number - 1).color = HighlightNumberFontColor;
    }

    public void RemoveHighlightNumber(int number)
    {
        _numberTexts.ElementAt(number - 1).color = NumberFontColor;
    }

    public IEnumerator RunCountdown(int numberOfSecounds)
    {
        var timer = numberOfSecounds;
        _equationPanel.SetActive(true);
        // Shows each value from numberOfSecounds down to 1, for one second each. A count of 0 only
        // flashes the panel. The count must be zero or more, because the loop ends only when timer
        // reaches 0.
        while (timer != 0)
        {
            _equationText.text = timer.ToString();
            timer--;
            yield return new WaitForSeconds(1);
        }
        _equationPanel.SetActive(false);
    }

    void SwitchInvisible()
    {
        if (HiddenNumbers <= 0)
            return;

        int numberToShow;
        // In endless levels, or once the recorded tower positions run out, the digit is random
        // from 1 to 9, since Random.Range excludes its upper int bound.
        if (LevelManager.instance.LevelType == LevelType.Endless)
        {
            numberToShow = UnityEngine.Random.Range(1, 10);
        }
        else if (ObstaclesManager.instance.CubesPositions.Count > _towersPassed)
        {
            numberToShow = ObstaclesManager.instance.CubesPositions[_towersPassed];
        }
        else
        {
            numberToShow = UnityEngine.Random.Range(1, 10);
        }


        // rand.Next(0, 101) yields 0 to 100. With HideNumberChance 70, numberToShow is forced into
        // the hidden set in 70 of 101 cases. Otherwise the hidden set is fully random and may
        // still include it.
        var cockpitShow = rand.Next(0, 101);
        int[] invisibleIndexesOfElement;
        var visibleElements = new bool[9];
        visibleElements.FillWith(true);
        for (var i = 0; i < 9; i++)
        {
            _numberTexts[i].color = standardColor;
            _numberTexts[i].text = (i + 1).ToString();
            _imageComponent[i].enabled = true;
        }

        if (cockpitShow < HideNumberChance && HiddenNumbers > 0)
        {
            invisibleIndexesOfElement = GetNumberWithoutRepetition(HiddenNumbers, 0, 8, numberToShow - 1);
        }
        else
        {
            invisibleIndexesOfElement = GetNumberWithoutRepetition(HiddenNumbers, 0, 8);
        }
        
        if(sparksPS != null)
        {
            sparksPS.Play();
        }
        // Hidden digits animate out in turn. With nextAnimDelay 0.3 and three hidden digits, they
        // start at 0, 0.3 and 0.6 seconds, while AboveNumberPanel gets the final visibility at
        // once.
        for (var i = 0; i < HiddenNumbers; i++)
        {
            visibleElements[invisibleIndexesOfElement[i]] = false;
            StartCoroutine(AnimatePanel(invisibleIndexesOfElement[i], i * nextAnimDelay));
        }

        AboveNumberPanel.instance.SetNumbersEnabled(visibleElements);
    }

    void SwitchInvisibleOnStart()
    {
        // Unlike SwitchInvisible, this ignores the tower target digit and caps the count at 9, the
        // number of slots.
        if (HiddenNumbers <= 0 || HiddenNumbers > 9)
            return;

        int[] invisibleIndexesOfElement;
        var visibleElements = new bool[9];
        visibleElements.FillWith(true);
        for (var i = 0; i < 9; i++)
        {
            _numberTexts[i].color = standardColor;
            _numberTexts[i].text = (i + 1).ToString();
            _imageComponent[i].enabled = true;
        }
        invisibleIndexesOfElement = GetNumberWithoutRepetition(HiddenNumbers, 0, 8);

        if (sparksPS != null)
        {
            sparksPS.Play();
        }
        for (var i = 0; i < HiddenNumbers; i++)
        {
            visibleElements[invisibleIndexesOfElement[i]] = false;
            StartCoroutine(AnimatePanel(invisibleIndexesOfElement[i], i * nextAnimDelay));
        }

        AboveNumberPanel.instance.SetNumbersEnabled(visibleElements);
    }

    IEnumerator AnimatePanel(int invisibleIndex, float delay)
    {
        var timer = 0f;
        yield return new WaitForSeconds(delay);
        while (timer < hideAnimTime)
        {
             // The curve decides each flicker: above 0.5 the digit and image show, otherwise both
             // are blank. After hideAnimTime they stay blank.
             var visibility = animCurve.Evaluate(timer / hideAnimTime) > 0.5f ? true : false;

            for (var ip = 0; ip < HiddenNumbers; ip++)
            {
                _numberTexts[invisibleIndex].text = visibility == false ? string.Empty : (invisibleIndex + 1).ToString();
                _imageComponent[invisibleIndex].enabled = visibility;
            }

            timer += Time.deltaTime;
            yield return null;
        }

        for (var i = 0; i < HiddenNumbers; i++)
        {
            _numberTexts[invisibleIndex].text = string.Empty;
            _imageComponent[invisibleIndex].enabled = false;
        }
    }

    int[] GetNumberWithoutRepetition(int arrayLength, int min, int max, int? addForSure = null)
    {        
        // max is made inclusive because Random.Range excludes its upper int bound. The HashSet
        // keeps values unique, and a forced value counts toward arrayLength, so a length of 3 with
        // addForSure gives that value plus two random others. arrayLength must not exceed max -
        // min + 1, or the loop cannot finish.
        max++;
        var repetitionArray = new System.Collections.Generic.HashSet<int>();       
        if(addForSure != null)
        {
            repetitionArray.Add(addForSure.Value);
        }
        while (repetitionArray.Count < arrayLength)
        {
            repetitionArray.Add(UnityEngine.Random.Range(min, max));
        }
        return repetitionArray.ToArray<int>();

    }

    EquationType generateNewEquation(int newNumber)
    {
        var rndTest = rand.Next(0, 2);
        int rndEquation;
        int firstOperand, secondOperand;

        string equationString = string.Empty;
        if (rndTest == 0)
        {
            // The operand ranges below leave no valid subtraction for 9 and no valid addition for
            // 1. So 1 always becomes a subtraction and 9 always an addition.
            if (newNumber == 1)
                rndEquation = 1;
            else
                rndEquation = 0;
        }
        else
        {
            if (newNumber == 9)
                rndEquation = 0;
            else
                rndEquation = 1;
        }
        switch (rndEquation)
        {
            case 0:
                // Next excludes its upper bound, so the first operand is 1 to n-2. For 5 it is 1
                // to 3, for example 2 + 3. For 2, Next(1, 1) returns 1, giving 1 + 1.
                firstOperand = rand.Next(1, newNumber - 1);
                secondOperand = newNumber - firstOperand;
                equationString = firstOperand + " + " + secondOperand;
                break;
            case 1:
                // The first operand is n+1 to 8. For 3 it is 4 to 8, for example 7 - 4. For 8,
                // Next(9, 9) returns 9, giving 9 - 1.
                firstOperand = rand.Next(newNumber + 1, 9);
                secondOperand = firstOperand - newNumber;
                equationString = firstOperand + " - " + secondOperand;
                break;
        }

        _equationText.text = equationString;
        return rndEquation == 0 ? EquationType.Addition : EquationType.Substraction;         
    }

    void ChangeFormatOnDisplay(CyferBlatFormatArea formatArea)
    {
        VisiblePanel = formatArea.PanelType;

        HiddenNumbers = formatArea.HideNumbers;
        // Areas flagged changeStateOnStart use purely random hiding. Others also apply the tower
        // target digit.
        if (formatArea.changeStateOnStart)
        {
            SwitchInvisibleOnStart();
        }
        else
        {
            SwitchInvisible();
        }
    }

    void OnPlayerPassedTower()
    {
        _towersPassed++;
        SwitchInvisible();
    }

    public void OnRefreshCyferBlatHiddenNumbers()
    {
        SwitchInvisibleOnStart();
    }
}
