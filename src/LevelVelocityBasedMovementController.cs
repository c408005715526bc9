/*
 * Pulls the camera back along z as the level speeds up. Each LevelSpeedChanged message sets a
 * target z. Update eases toward that target and queues the difference with the required
 * CameraTransformManager.
 */
using UnityEngine;
[RequireComponent(typeof(CameraTransformManager))]
public class LevelVelocityBasedMovementController : LevelComponent {
    public AnimationCurve VelocityBasedCameraPositionCurve;
    public float maxZoomOut = 21.8f;

    private float _startingZ;
    private float _desiredZ;

    private LevelSpeedManager _levelSpeedManager;
    private CameraTransformManager _transformManager;
    /// <summary>
    /// Kept between frames, so SmoothDamp carries its speed from one frame to the next.
    /// </summary>
    private float _zVelocity;

    void Update() {
        var value = Mathf.SmoothDamp(transform.localPosition.z, _desiredZ, ref _zVelocity, 0.05f);
        _transformManager.ChangePositionBy(new Vector3(0, 0, value - transform.localPosition.z));
    }

    private void ReactToLevelSpeedChange(float percentageSpeedChange) {
        // The current speed maps to 0 at the starting speed and 1 at 25, clamped, and then goes
        // through the curve. For example, a start of 10 and a speed of 17.5 give 0.5. A curve
        // value of 0.5 then sets the target halfway to maxZoomOut, 10.9 units behind the start by
        // default.
        var velocitybasepositionValue =
            Mathf.InverseLerp(_levelSpeedManager.StartingLevelSpeed, 25f, _levelSpeedManager.LevelSpeed);
        _desiredZ = Mathf.Lerp(_startingZ, _startingZ - maxZoomOut,
            VelocityBasedCameraPositionCurve.Evaluate(velocitybasepositionValue));
    }

    protected override void OnPrepareLevel() {
        _startingZ = transform.localPosition.z;
        _desiredZ = _startingZ;
        _levelSpeedManager = FindObjectOfType<LevelSpeedManager>();
        _transformManager = GetComponent<CameraTransformManager>();

        Messenger.AddListener<float>(Message.LevelSpeedChanged, ReactToLevelSpeedChange);
    }
}
