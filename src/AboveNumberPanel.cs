/*
 * Scales nine child Text labels above the steering bar so that the labels nearest the current
 * position grow and all others shrink to zero. Awake sets up a singleton. For non-tap movement
 * types, Update drives the scaling from the dashboard slider while a drag is in progress. The
 * tap-and-swipe panel calls the two SetAboveNumberPanel overloads directly instead. Positions run
 * from 1 to 9, each label's scale falls off with the squared distance, and ResetAllScales hides
 * every label and clears the cached position.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AboveNumberPanel : MonoBehaviour
{
    public static AboveNumberPanel instance;

    public Slider numberSizeSlider;
    public float numberSize = 1;
    /// <summary>
    /// Labels are kept in hierarchy order, and index p-1 is treated as position p, so at least nine
    /// Text children are expected.
    /// </summary>
    RectTransform[] _numbers;
    PlayerController _player;
    /// <summary>
    /// Caches the last position so an unchanged position skips rescaling. It is zero after a reset,
    /// a value no position from 1 to 9 equals, so the next real position always rescales.
    /// </summary>
    float _positionInPreviousFrame;

    Color _visibleColor, _invisibleColor;

    public void ChangeNumberSize()
    {
        numberSize = numberSizeSlider.value;
    }

    private void Awake()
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

        // Keeps only the RectTransforms that carry a Text, which excludes this object itself
        // unless it has a Text too.
        _numbers = transform.GetComponentsInChildren<RectTransform>()
            .Where(n => n.GetComponent<Text>() != null)
            .ToArray();

        _player = FindObjectOfType<PlayerController>();

        // The first label's starting color becomes the shown color that SetNumbersEnabled
        // restores.
        _visibleColor = _numbers[0].GetComponent<Text>().color;
        _invisibleColor = new Color(0, 0, 0, 0);
    }

    private void Start()
    {
        ResetAllScales();
    }

    void Update()
    {
        // Tap modes return here and leave the scaling to the SetAboveNumberPanel calls.
        if (_player.MovementType == Enums.PlayerMovementType.tap || _player.MovementType == Enums.PlayerMovementType.swipeAndTap)
        {
            return;
        }

        if (PlayerInput.Press && DashboardController.instance.IsDragInProgress())
        {
            // Maps the slider fraction 0..1 onto positions 1..9, e.g. 0.5 gives 5.
            var position = DashboardController.instance.GetSliderPercentage() * 8 + 1;
            if (position == _positionInPreviousFrame)
            {
                return;
            }

            for (int p = 1; p <= 9; p++)
            {
                // Example for position 5.4: label 5 has distance 0.4, squared 0.16, giving a scale
                // of about 0.93. Label 6 gives 0.36 and about 0.84, label 4 gives 1.96 and about
                // 0.11, and label 7 gives 2.56, which is cut to 0.
                float howCloseToPosition = Mathf.Abs(position - p);
                _numbers[p - 1].localScale = Vector3.one * GetScaleBasedOnDistance(howCloseToPosition * howCloseToPosition) * numberSize;
            }

            _positionInPreviousFrame = position;
        }
        else
        {
            // When not pressing or not dragging, all labels are hidden again on each frame.
            ResetAllScales();
        }
    }

    public void SetAboveNumberPanel(int position)
    {
        for (int p = 1; p <= 9; p++)
        {
            float howCloseToPosition = Mathf.Abs(position - p);
            _numbers[p - 1].localScale = Vector3.one * GetScaleBasedOnDistance(howCloseToPosition * howCloseToPosition) * numberSize;
        }

        _positionInPreviousFrame = position;
        // An integer position shows a short highlight, and Invoke calls ResetAllScales by name 0.1
        // s later. For position 5, label 5 gets scale 1 and labels 4 and 6 get about 0.55.
        Invoke("ResetAllScales", 0.1f);
    }

    public void SetAboveNumberPanel(float percentage)
    {
        var position = percentage * 8 + 1;

        if (position == _positionInPreviousFrame)
        {
            return;
        }

        for (int p = 1; p <= 9; p++)
        {
            float howCloseToPosition = Mathf.Abs(position - p);
            _numbers[p - 1].localScale = Vector3.one * GetScaleBasedOnDistance(howCloseToPosition * howCloseToPosition) * numberSize;
        }

        _positionInPreviousFrame = position;
    }

    void ResetAllScales()
    {
        for (int p = 1; p <= 9; p++)
        {
            _numbers[p - 1].localScale = Vector3.zero;
        }

        _positionInPreviousFrame = 0;
    }

    float GetScaleBasedOnDistance(float distance)
    {
        // Squared distances above 2 (a distance over about 1.41) give zero, so at most three
        // labels are visible at once.
        if (distance > 2)
        {
            return 0;
        }
        else
        {
            var calculation = (2.2f - distance) / 2.2f;

            if (calculation > 0)
            {
                return calculation;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Expects at least nine flags. A disabled label becomes fully transparent but keeps its
    /// current scale.
    /// </summary>
    public void SetNumbersEnabled(bool[] whichNumbersShouldBeEnabled)
    {
        for (int i = 0; i < 9; i++)
        {
            _numbers[i].GetComponent<Text>().color = whichNumbersShouldBeEnabled[i] ? _visibleColor : _invisibleColor;
        }
    }
}
