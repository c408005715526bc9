/*
 * Eases Time.timeScale between 1 and a slow-motion ratio using two named iTween value tweens. Each
 * tween writes its value back through SetTimeScaleCallback. Starting one direction stops the other
 * so the two tweens do not fight over the time scale. SlowMotionInTime schedules the return to
 * normal speed with Invoker.
 */
using System.Collections;
using UnityEngine;

public class LevelTimeManager : MonoBehaviour
{
    const string _slowDownTween = "slowDownTween";
    const string _speedUpTween = "_speedUpTween";
    const float _defaultSlowMotionRatio = .2f;

    /// <summary>
    /// Remembered so SpeedUp eases back from the ratio that SlowDown last targeted.
    /// </summary>
    float _slowMotionRatio = _defaultSlowMotionRatio;
    /// <summary>
    /// This is the length in seconds of each ease, in either direction.
    /// </summary>
    float _slowMotionTime = 0.5f;

    void Start()
    {
    }

    public void EnableSlowMotion(float overrideSlowMotionRatio = _defaultSlowMotionRatio)
    {
        iTween.StopByName(gameObject, _speedUpTween);
        SlowDown(overrideSlowMotionRatio);
    }

    public void DisableSlowMotion()
    {
        iTween.StopByName(_slowDownTween);
        SpeedUp();
    }

    public void SlowMotionInTime(float time, float overrideSlowMotionRatio = _defaultSlowMotionRatio)
    {
        SlowDown(overrideSlowMotionRatio);
        // The delay only starts the speed-up, so full speed comes back about _slowMotionTime after
        // it.
        Invoker.InvokeDelayed(SpeedUp, time);
    }

    private void SlowDown(float slowMotionRatio)
    {
        _slowMotionRatio = slowMotionRatio;
        Hashtable hTable = new Hashtable();
        hTable.Add("name", _slowDownTween);
        // Always eases from 1, so calling this mid-slow-down makes the time scale jump back to
        // normal first.
        hTable.Add("from", 1f);
        hTable.Add("to", _slowMotionRatio);
        hTable.Add("time", _slowMotionTime);
        hTable.Add("easetype", iTween.EaseType.easeInCubic);
        // iTween calls this method by name on the GameObject, so SetTimeScaleCallback must keep
        // its name and stay public.
        hTable.Add("onupdate", "SetTimeScaleCallback");

        iTween.ValueTo(gameObject, hTable);
    }

    private void SpeedUp()
    {
        Hashtable htable = new Hashtable();
        htable.Add("name", _speedUpTween);
        htable.Add("from", _slowMotionRatio);
        htable.Add("to", 1f);
        htable.Add("time", _slowMotionTime);
        htable.Add("easetype", iTween.EaseType.easeOutCubic);
        htable.Add("onupdate", "SetTimeScaleCallback");
        iTween.ValueTo(gameObject, htable);
    }

    private void SlowMotionOnMovementTypeChanged(Enums.PlayerMovementType unused)
    {
        SlowMotionInTime(1.5f, _defaultSlowMotionRatio);
    }

    public void SetTimeScaleCallback(float timeScale)
    {
        Time.timeScale = timeScale;
    }
}
