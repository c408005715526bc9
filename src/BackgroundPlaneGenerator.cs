/*
 * Scrolls a container of background pieces left and appends new pieces on its right edge, so the
 * background never runs out. OnPrepareLevel fills the screen. OnLevelStart sets the speed from
 * LevelSpeedManager and subscribes to speed changes. Update then moves the container and adds one
 * piece whenever it has travelled another piece width. Pausing only stops the movement.
 */
using UnityEngine;

public class BackgroundPlaneGenerator : LevelComponent
{
    [SerializeField]
    private GameObject[] BackroundElementsPrefabs;

    [SerializeField]
    private float SingleElementWidth;

    [SerializeField]
    private float WidthVisibleInCamera;

    [SerializeField]
    private float BackgroundSpeed;

    [SerializeField]
    private float RelativeLevelSpeedChangeRatio = 1f;

    private BackgroundElement _firstGeneratedElement;
    private BackgroundElement _lastGeneratedElement;

    private bool _gameRunning;

    private float _postionToGenerateNewElement;

    /// <summary>
    /// Always 1, so every sign flip written with it has no effect as the code stands.
    /// </summary>
    private int DirectionFactor
    {
        get { return 1; }
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (_gameRunning)
        {
            // Only the parent moves. Pieces keep fixed local positions, so spacing stays exact
            // whatever the speed.
            transform.Translate(Vector3.left * BackgroundSpeed * DirectionFactor * Time.deltaTime);
            GenerateNewElementIfNeeded();
        }
    }

    /// <summary>
    /// The first piece is shifted left to centre the visible set. Each later piece is placed one
    /// width to the right of the last piece. Worked example: visible width 20 and piece width 8
    /// give ceil(2.5) = 3, so the first piece sits at -12 and the next ones at -4 and 4.
    /// </summary>
    private void GenerateNewElement()
    {
        var backgroundElementObj = Instantiate(BackroundElementsPrefabs.RandomElement(), this.transform);
        backgroundElementObj.transform.localPosition = Vector3.zero;
        BackgroundElement newBackgroundElement = backgroundElementObj.GetComponent<BackgroundElement>() ?? backgroundElementObj.AddComponent<BackgroundElement>();
        var needToInitializeList = _firstGeneratedElement == null;
        if (needToInitializeList)
        {
            int numberOfItemsVisibleOnScreen = Mathf.CeilToInt(WidthVisibleInCamera / SingleElementWidth);
            if (WidthVisibleInCamera > SingleElementWidth)
            {
                float distanceToCenter = numberOfItemsVisibleOnScreen * SingleElementWidth * DirectionFactor / 2;
                backgroundElementObj.transform.Translate(Vector3.left * distanceToCenter, Space.Self);
            }
            _firstGeneratedElement = newBackgroundElement;
            _lastGeneratedElement = newBackgroundElement;
            return;
        }

        backgroundElementObj.transform.localPosition = _lastGeneratedElement.transform.localPosition;
        float distanceToPreviousItem = SingleElementWidth * DirectionFactor * -1;
        // distanceToPreviousItem is negative, so translating left by it moves the piece right.
        // Space.Self uses the piece's own axes.
        backgroundElementObj.transform.Translate(Vector3.left * distanceToPreviousItem, Space.Self);

        _lastGeneratedElement.NextElement = newBackgroundElement;
        _lastGeneratedElement = newBackgroundElement;

    }

    private void GenerateElementsToFillScreen()
    {
        // When the piece is as wide as the view or wider, the ceiling is 1 (8/8 or 5/8), yet two
        // pieces are made so the right edge is covered as the first one scrolls away.
        const int ElementsToGenerateIfExactFit = 2;

        int numberOfItemsVisibleOnScreen = Mathf.CeilToInt(WidthVisibleInCamera / SingleElementWidth);
        if (numberOfItemsVisibleOnScreen == 1)
            numberOfItemsVisibleOnScreen = ElementsToGenerateIfExactFit;

        for (int i = 0; i < numberOfItemsVisibleOnScreen; i++)
        {
            GenerateNewElement();
        }
    }

    private void GenerateNewElementIfNeeded()
    {
        // The threshold starts at 0 and drops one width per new piece. At a speed of 4 and a width
        // of 8, that is one piece every 2 s. At most one piece is added per frame. From the second
        // new piece on, the first piece has moved a whole width left of where the set began, so it
        // is off screen and is destroyed.
        if (transform.localPosition.x <= _postionToGenerateNewElement)
        {
            GenerateNewElement();
            if (_postionToGenerateNewElement < 0f)
            {
                var passedElement = _firstGeneratedElement;
                _firstGeneratedElement = passedElement.NextElement;
                Destroy(passedElement.gameObject);
            }
            _postionToGenerateNewElement -= SingleElementWidth;
        }
    }

    /// <summary>
    /// Ratios multiply into the current speed. A ratio of 1.5 with a relative ratio of 0.5 scales
    /// the speed by 0.75.
    /// </summary>
    private void OnLevelSpeedChanged(float speedChangeRatio)
    {
        BackgroundSpeed *= speedChangeRatio * RelativeLevelSpeedChangeRatio;
    }

    protected override void OnPrepareLevel()
    {
        _gameRunning = false;
        _postionToGenerateNewElement = 0f;
        GenerateElementsToFillScreen();
    }

    protected override void OnLevelStart()
    {
        _gameRunning = true;
        // The speed is reset from the starting level speed here, so changes received before the
        // start are discarded.
        BackgroundSpeed = 2.7f * FindObjectOfType<LevelSpeedManager>().StartingLevelSpeed;
        Messenger.AddListener<float>(Message.LevelSpeedChanged, OnLevelSpeedChanged);
    }

    protected override void OnPauseToggle(bool paused)
    {
        _gameRunning = !paused;
    }
}
