/*
 * Runs the steering dashboard. It picks which steering panel is active for the player movement
 * type, relays chosen positions to the player through Messenger broadcasts, and gates input
 * through canMove. canMove combines level state, set by the LevelComponent hooks for start, loss,
 * finish and pause, with an external lock that portals and outside position changes toggle. Input
 * components reach the singleton instance to check canMove and to report positions.
 * GetSliderPercentage and SetSliderFromOtherSource route to either the slider or the tap-and-swipe
 * panel depending on the current type.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DashboardController : LevelComponent
{
    public Enums.PlayerMovementType movementType;
    public static DashboardController instance;

    public CanvasScaler sliderCanvasScaler;

    [Space(10)]
    public InputSlider inputSlider;
    public InputTapAndSwipePanel inputTapAndSwipePanel;
    [HideInInspector] public VerticalMovementHandlerController verticalMovementHandlerController;

    private bool canMoveInternal;
    /// <summary>
    /// Both flags must be true. The internal flag starts false, so no steering is possible until
    /// the level starts.
    /// </summary>
    public bool canMove { get { return canMoveInternal && canMoveExternal; } }
    private bool canMoveExternal = true;

    [Header("Buttons")]
    public Button FireButton;
    public Button PowerUpButton;

    [Header("Steering Panels")]
    public GameObject standardFramePanel;
    public GameObject tapPanel;
    public GameObject swipeAndTapPanel;

    /// <summary>
    /// A second instance destroys itself and returns before looking up any dependencies.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        verticalMovementHandlerController = FindObjectOfType<VerticalMovementHandlerController>();

        // Always starts in the standard layout, overriding any movementType set in the inspector.
        OnSetNewMovementType(Enums.PlayerMovementType.standard);
        SetButtonsCallbacks();
    }

    public void SetStandardPlayerPosition(int newPosition)
    {
        Messenger.Broadcast<int>(Message.PlayerPositionSelected, newPosition);
    }

    public void SetDiscretePlayerPosition(float newPosition)
    {
        Messenger.Broadcast<float>(Message.PlayerDiscretePositionSelected, newPosition);
    }

    protected override void OnPrepareLevel()
    {
        // Subscriptions are made when the level is prepared rather than in Awake.
        Messenger.AddListener<int>(Message.PlayerPositionChangedByOtherSource, PlayerPositionChangedByOtherSource);
        Messenger.AddListener<Portal>(Message.PlayerEnteredPortal, OnPortalEnter);
        Messenger.AddListener(Message.PlayerExitPortal, OnPortalExit);
        Messenger.AddListener<Enums.PlayerMovementType>(Message.PlayerMovementTypeChanged, OnSetNewMovementType);
    }

    protected override void OnLevelStart()
    {
        canMoveInternal = true;
    }

    protected override void OnLevelLost()
    {
        canMoveInternal = false;
    }

    protected override void OnLevelFinish()
    {
        canMoveInternal = false;
    }

    protected override void OnPauseToggle(bool paused)
    {
        canMoveInternal = !paused;
    }

    public void OnSetNewMovementType(Enums.PlayerMovementType newMovementType)
    {
        movementType = newMovementType;

        // Standard and discrete share the frame panel and differ only in snapping. Tap and
        // swipeAndTap each show their own panel and leave snapping on.
        switch (movementType)
        {
            case Enums.PlayerMovementType.standard:
                standardFramePanel.SetActive(true);
                tapPanel.SetActive(false);
                swipeAndTapPanel.SetActive(false);
                inputSlider.SnapToNumber = true;
                break;
            case Enums.PlayerMovementType.discrete:
                standardFramePanel.SetActive(true);
                tapPanel.SetActive(false);
                swipeAndTapPanel.SetActive(false);
                inputSlider.SnapToNumber = false;
                break;
            case Enums.PlayerMovementType.tap:
                standardFramePanel.SetActive(false);
                tapPanel.SetActive(true);
                swipeAndTapPanel.SetActive(false);
                inputSlider.SnapToNumber = true;
                break;
            case Enums.PlayerMovementType.swipeAndTap:
                standardFramePanel.SetActive(false);
                tapPanel.SetActive(false);
                swipeAndTapPanel.SetActive(true);
                inputSlider.SnapToNumber = true;
                break;
        }
    }

    public void DisableAllSliderControllers()
    {
        standardFramePanel.SetActive(false);
        tapPanel.SetActive(false);
        swipeAndTapPanel.SetActive(false);
    }

    /// <summary>
    /// Re-applies the stored type, which reactivates only that type's panel.
    /// </summary>
    public void EnableAllSliderControllers()
    {
        OnSetNewMovementType(movementType);
    }

    public Enums.PlayerMovementType GetCurrentMovementType()
    {
        return movementType;
    }

    public void PlayerPositionChangedByOtherSource(int playerPosition)
    {
        // Remembers the previous lock so that a handle a portal has disabled stays disabled after
        // the slider is moved.
        bool couldMove = canMoveExternal;
        DisableHandle();
        SetSliderFromOtherSource(playerPosition);
        if (couldMove)
        {
            EnableHandle();
        }
    }

    /// <summary>
    /// Wires the buttons to the PlayerController found at Awake time.
    /// </summary>
    private void SetButtonsCallbacks()
    {
        PlayerController player = FindObjectOfType<PlayerController>();
        FireButton.onClick.AddListener(player.ShootLaser);
        PowerUpButton.onClick.AddListener(player.UseCurrentPowerUp);
    }

    internal float GetSliderPercentage()
    {
        // Standard and discrete read the slider handle. The other types return the tap-and-swipe
        // panel's last stored fraction.
        if (movementType == Enums.PlayerMovementType.standard || movementType == Enums.PlayerMovementType.discrete)
        {
            return inputSlider.GetSliderPercentage();
        }
        else
        {
            return inputTapAndSwipePanel.GetSliderPercentage();
        }
    }

    private void OnPortalEnter(Portal unused)
    {
        DisableHandle();
    }

    private void OnPortalExit()
    {
        EnableHandle();
    }

    public bool IsDragInProgress()
    {
        // Reflects only the slider's drag, not any drag on the tap-and-swipe panel.
        return inputSlider.isDragInProgress;
    }

    public void SetSliderFromOtherSource(int position)
    {
        // Tap and discrete types make no change here.
        if (movementType == Enums.PlayerMovementType.standard)
        {
            inputSlider.SetPosition(position);
        }
        else if (movementType == Enums.PlayerMovementType.swipeAndTap)
        {
            inputTapAndSwipePanel.SetPosition(position);
        }
    }

    public void SetSliderFromOtherSource(float percentage)
    {
        // Always moves inputSlider, whatever the movement type.
        inputSlider.SetPercentage(percentage);
    }

    public void DisableHandle()
    {
        canMoveExternal = false;
    }

    public void EnableHandle()
    {
        canMoveExternal = true;
    }
}
