/*
 * Plays a looping hint on a UI frame and its cursor image. Drag mode presses the cursor, tweens
 * both horizontally from the start x to the end x with iTween, then releases and starts again. Tap
 * mode stays at the end position and only swaps the pressed and released cursor sprites.
 * StartAnimation or StartAnimationTap caches the RectTransforms that the coroutines and iTween
 * callbacks use. The _moveEnded flag hands iTween's completion back to the waiting coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FrameGhost : MonoBehaviour
{
    public Image CursorImage;
    public Sprite CursorClick;
    public Sprite CursorNoClick;

    /// <summary>
    /// Duration in seconds of each frame slide.
    /// </summary>
    private float _animationTime = 0.7f;
    private Vector2 _startPosition;
    private Vector2 _endPosition;
    private RectTransform _transform;
    private RectTransform _cursorTransform;
    private WaitForSeconds _shortWait;

    private bool _moveEnded = false;

    private void Awake()
    {
        // A single wait object reused for every 0.2 s pause in both loops.
        _shortWait = new WaitForSeconds(0.2f);
    }

    public void StartAnimation(Vector2 startPosition, Vector2 endPosition)
    {
        _transform = GetComponent<RectTransform>();
        _cursorTransform = CursorImage.GetComponent<RectTransform>();
        _transform.anchoredPosition = startPosition;
        // The cursor follows only the x coordinate and keeps its own y.
        _cursorTransform.anchoredPosition = new Vector2(startPosition.x, _cursorTransform.anchoredPosition.y);
        gameObject.SetActive(true);
        CursorImage.gameObject.SetActive(true);
        StartCoroutine(AnimationCoroutine(startPosition, endPosition));
    }

    public void StartAnimationTap(Vector2 endPosition)
    {
        _transform = GetComponent<RectTransform>();
        _cursorTransform = CursorImage.GetComponent<RectTransform>();
        _transform.anchoredPosition = endPosition;
        _cursorTransform.anchoredPosition = new Vector2(endPosition.x, _cursorTransform.anchoredPosition.y);
        gameObject.SetActive(true);
        // Hides the frame's own Image so only the cursor shows. The GameObject stays active
        // because the coroutine needs it.
        gameObject.GetComponent<Image>().enabled = false;
        CursorImage.gameObject.SetActive(true);
        StartCoroutine(AnimationCoroutineTap());
    }

    private IEnumerator AnimationCoroutine(Vector2 startPosition, Vector2 endPosition)
    {

        while (true)
        {
            // Each loop snaps both objects back to the start before pressing again.
            _transform.anchoredPosition = startPosition;
            _cursorTransform.anchoredPosition = new Vector2(startPosition.x, _cursorTransform.anchoredPosition.y);
            _startPosition = startPosition;
            _endPosition = endPosition;
            yield return _shortWait;
            CursorClickAnimation();
            yield return _shortWait;
            MoveFrame();
            // Blocks until MoveComplete sets the flag at the end of the tween.
            yield return new WaitUntil(() => _moveEnded);
            yield return _shortWait;
            CursorReleaseAnimation();
            yield return _shortWait;
        }
    }

    private IEnumerator AnimationCoroutineTap()
    {
        while (true)
        {
            yield return _shortWait;
            CursorClickAnimation();
            yield return _shortWait;
            CursorReleaseAnimation();
            yield return _shortWait;
        }
    }

    private void CursorClickAnimation()
    {
        CursorImage.sprite = CursorClick;
    }

    private void CursorReleaseAnimation()
    {
        CursorImage.sprite = CursorNoClick;
    }

    public void StopAnimation()
    {
        // Stops the named tween so MoveUpdate no longer moves the frame after it is hidden.
        iTween.StopByName(gameObject, "GhostFrameMove");
        StopCoroutine("AnimationCoroutine");
        gameObject.SetActive(false);
        CursorImage.gameObject.SetActive(false);
    }

    public void StopAnimationTap()
    {
        StopCoroutine("AnimationCoroutineTap");
        gameObject.SetActive(false);
        CursorImage.gameObject.SetActive(false);
    }

    private void MoveFrame()
    {
        // Cleared before starting the tween so the coroutine's WaitUntil waits for this move and
        // not the previous one.
        _moveEnded = false;
        var moveFrame = new Hashtable();
        moveFrame.Add("name", "GhostFrameMove");
        moveFrame.Add("from", _startPosition.x);
        moveFrame.Add("to", _endPosition.x);
        moveFrame.Add("time", _animationTime);
        moveFrame.Add("easetype", iTween.EaseType.linear);
        // iTween calls these methods by name on this GameObject, passing the interpolated x to
        // MoveUpdate on each update.
        moveFrame.Add("onupdate", "MoveUpdate");
        moveFrame.Add("oncomplete", "MoveComplete");
        iTween.ValueTo(gameObject, moveFrame);
    }

    /// <summary>
    /// Applies the tweened x to both the frame and the cursor, leaving each one's y unchanged.
    /// </summary>
    private void MoveUpdate(float newX)
    {
        _transform.anchoredPosition = new Vector2(newX, _transform.anchoredPosition.y);
        _cursorTransform.anchoredPosition = new Vector2(newX, _cursorTransform.anchoredPosition.y);
    }

    private void MoveComplete()
    {
        _moveEnded = true;
    }
}
