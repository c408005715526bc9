/*
 * Shakes the cockpit camera when Messenger signals a laser hit, or a delayed hit after the player
 * moves up or down. A hit starts the HitShake coroutine only when _onceInSecondShake.Check()
 * returns true. The coroutine samples HitShakeCurve each frame and writes a target x-rotation
 * delta and a target local y. Update hands both to the required CameraTransformManager every
 * frame.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CameraTransformManager))]
public class CockpitShake : MonoBehaviour {
    [Header("Hit")] public AnimationCurve HitShakeCurve;

    public float HitShakePower = 1;
    public float HitShakeTime = 1;
    private float _previousHitShakeRotation;
    private float _desiredHitShakeRotation;
    private float _desiredHitShakePosition;
    private float _startRotationX;

    private float _startPositionY;

    private OnceInSeconds _onceInSecondShake = new OnceInSeconds(1);
    private CameraTransformManager _transformManager;


    private void Start() {
        _startRotationX = transform.localRotation.eulerAngles.x;
        _desiredHitShakeRotation = _startRotationX;

        _startPositionY = transform.localPosition.y;
        _desiredHitShakePosition = _startPositionY;

        _transformManager = GetComponent<CameraTransformManager>();

        Messenger.AddListener(Message.LaserHit, OnLaserHit);
        Messenger.AddListener<float>(Message.PlayerHitUpOrDown, OnPlayerHitUpOrDown);
    }


    private void Update() {
        // The rotation is queued as a delta every frame, so while HitShake holds a nonzero value
        // the camera keeps turning by that many degrees each frame. The manager ignores zero.
        _transformManager.ChangeRotationBy(new Vector3(_desiredHitShakeRotation,0,0));
        
        // velocity starts at zero each frame, so SmoothDamp carries no speed from one frame to the
        // next. Only the difference from the current y is queued.
        var velocity = 0f;
        var value = Mathf.SmoothDamp(transform.localPosition.y, _desiredHitShakePosition, ref velocity, 0.05f);
        _transformManager.ChangePositionBy(new Vector3(0, value - transform.localPosition.y, 0));
    }

    private void OnPlayerHitUpOrDown(float positionChangeTime) {
        // Invoke finds OnLaserHit by its name, so renaming that method stops delayed shakes
        // without any error.
        Invoke("OnLaserHit", positionChangeTime);
    }

    private void OnLaserHit() {
        if (_onceInSecondShake.Check()) {
            StartCoroutine("HitShake");
        }
    }

    private IEnumerator HitShake() {
        float shakeTime = 0;
        while (shakeTime <= HitShakeTime) {
            var shakeTimeLerp = Mathf.InverseLerp(0, HitShakeTime, shakeTime);
            var actualRotationRate = HitShakeCurve.Evaluate(shakeTimeLerp);
            float actualRotation = actualRotationRate * HitShakePower *
                                                 Time.timeScale;
            // The position sinks as the curve rises. With HitShakePower 1 and a curve value of
            // 0.5, the target is 0.005 below the starting y.
            var actualPosition = _startPositionY + -1 * actualRotationRate * HitShakePower * 0.01f;

            _desiredHitShakeRotation = actualRotation - _previousHitShakeRotation;
            _desiredHitShakePosition = actualPosition;

            yield return new WaitForEndOfFrame();
            shakeTime += Time.deltaTime;
        }

        var animationEndRotationRate = HitShakeCurve.Evaluate(1);
        float animationEndRotation = animationEndRotationRate * HitShakePower;

        _desiredHitShakeRotation = animationEndRotation - _previousHitShakeRotation;
        yield return new WaitForEndOfFrame();
        _desiredHitShakeRotation = 0;
    }
}
