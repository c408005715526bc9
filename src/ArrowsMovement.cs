/*
 * Slides a UI element horizontally back and forth from its position at the moment RunMovement is
 * called; Update moves it only after that call.
 */
using UnityEngine;

public class ArrowsMovement : MonoBehaviour {

    public float MoveBy;
    private Vector2 _startPosition;
    private RectTransform _transform;
    private bool _run;
    private int DirectionFactor = 1;

    public void RunMovement()
    {
        _transform = GetComponent<RectTransform>();
        _startPosition = _transform.anchoredPosition;
        // A negative MoveBy becomes positive with a flipped direction, since PingPong takes a
        // positive length: MoveBy -20 gives a swing of 0 to 20 units leftward.
        if(MoveBy < 0)
        {
            MoveBy *= -1;
            DirectionFactor *= -1;
        }
        _run = true;
    }
	
	void Update () {
	    if(_run)
        {
           _transform.anchoredPosition = _startPosition + Vector2.right * DirectionFactor * Mathf.PingPong(Time.time * 7, MoveBy);
        }
	}
}
