/*
 * Places a UI frame over a row of nine number slots, either snapping it or animating it. Bounds
 * are taken from the number panel's width at level preparation. Positions in 0..1, or slot numbers
 * 1..9, map linearly onto those bounds. The _isAnimating flag makes snap and animate calls wait
 * out a running animation unless forced. A movement-type message switches between showing the
 * frame and showing the number images.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class VerticalMovementHandlerController : LevelComponent
{
    [SerializeField]
    private RectTransform _frameTransform;

    [SerializeField]
    private RectTransform _cyferblatTransform;

    [SerializeField]
    private RectTransform _numberPanelTransform;

    public float LeftBound = -74.7f;

    public float RightBound = 74.7f;

    public float[] FrameNicePositionsOnNumbers = new float[] { -74.7f, -56.025f, -37.35f, -18.675f, 0f, 18.675f, 37.35f, 56.025f, 74.7f };

    private float _dragSpeed;

    private bool _isAnimating;

    private Image _frameImage;

    private float _discreteMovementSlope;

    protected override void OnPrepareLevel()
    {
        _frameImage = GetComponent<Image>();
        // Must run before any positioning, since the bounds replace the inspector defaults.
        SetFrameBoundry();
        Messenger.AddListener<Enums.PlayerMovementType>(Message.PlayerMovementTypeChanged, OnPlayerMovementTypeChanged);
    }

    private void SetFrameBoundry()
    {
        float width = _numberPanelTransform.rect.width;
        // Splits 99% of the panel width into nine slots, with bounds four slots either side of
        // centre. A width of 200 gives a slot of 22 and bounds of -88 and 88.
        float slotWidth = width * 0.99f / 9f;
        LeftBound = -4f * slotWidth;
        RightBound = 4f * slotWidth;
    }

    public void SetFramePosition(int numbalaPosition, bool force = false)
    {
        if (!_isAnimating || force)
        {
            // Maps slot 1..9 onto 0..1: slot 5 gives 0.5, placing the frame at x 0. Slot numbers
            // outside the range clamp to the ends.
            float pos = Mathf.InverseLerp(1f, 9f, numbalaPosition);
            SetFramePosition(pos, force);
        }
    }

    public void SetFramePosition(float pos, bool force = false)
    {
        if (!_isAnimating || force)
        {
            // Forcing cancels the running animation, and StopAllCoroutines stops every coroutine
            // on this component.
            if (_isAnimating && force)
            {
                StopAllCoroutines();
                _isAnimating = false;
            }
            float x = Mathf.Lerp(LeftBound, RightBound, pos);
            _frameTransform.anchoredPosition = new Vector2(x, _frameTransform.anchoredPosition.y);
        }
    }

    public void AnimateFramePosition(float pos, float animTime)
    {
        // Calls made during an animation are dropped, not queued.
        if (!_isAnimating)
        {
            float x = Mathf.Lerp(LeftBound, RightBound, pos);
            StartCoroutine(AnimateFrame(new Vector2(x, _frameTransform.anchoredPosition.y), animTime));
        }
    }

    private IEnumerator AnimateFrame(Vector2 newPos, float animTime)
    {
        float timer = 0f;
        Vector2 startPos = _frameTransform.anchoredPosition;
        _isAnimating = true;
        while (timer < animTime)
        {
            timer += Time.deltaTime;
            _frameTransform.anchoredPosition = Vector2.Lerp(startPos, newPos, timer / animTime);
            yield return null;
        }
        // Snaps to the exact target, since the last Lerp step may stop short of it.
        _frameTransform.anchoredPosition = newPos;
        _isAnimating = false;
    }

    private void OnPlayerMovementTypeChanged(Enums.PlayerMovementType movementType)
    {
        // Tap mode shows the number images and hides the frame; any other mode does the reverse.
        if (movementType == Enums.PlayerMovementType.tap)
        {
            _frameImage.enabled = false;
            _numberPanelTransform.GetComponentsInChildren<Image>().ToList().ForEach(delegate (Image i)
            {
                i.enabled = true;
            });
        }
        else
        {
            _frameImage.enabled = true;
            _numberPanelTransform.GetComponentsInChildren<Image>().ToList().ForEach(delegate (Image i)
            {
                i.enabled = false;
            });
        }
    }
}
