/*
 * Gives the camera a gentle idle bob. After level start, two self-restarting coroutines trace a
 * cosine over their periods and write the desired Y offset and X angle, and Update hands these to
 * CameraTransformManager each frame. The rotation cycle starts RotationSinOffset seconds after the
 * movement cycle, so the two are out of phase.
 */
using System.Collections;
using UnityEngine;

public class CameraIdleMovement : LevelComponent
{
    public float MovementPeriod = 5f;
    public float MovementAmplitude = 1f;

    public float RotationPeriod = 5f;
    public float RotationAmplitude = 1f;

    public float RotationSinOffset = .5f;

    private float _desiredYPosition;
    private float _startYPosition;
    private float _desiredXRotation;
    private float _startXRotation;

    /// <summary>
    /// Amplitude scales: MovementAmplitude 1 gives an offset of plus or minus 0.1, and
    /// RotationAmplitude 1 gives plus or minus 0.001.
    /// </summary>
    private float _movementAmplitudeNormalizeRate = 0.1f;
    private float _rotationAmplitudeNormalizeRate = 0.001f;

    private bool _levelStarted;
    private CameraTransformManager _transformManager;

    private void Start()
    {
        _transformManager = GetComponent<CameraTransformManager>();
        _startYPosition = transform.localPosition.y;
        _desiredYPosition = _startYPosition;

        _startXRotation = transform.localRotation.eulerAngles.x;
        _desiredXRotation = _startXRotation;
    }

    private void Update()
    {
        // Nothing moves until OnLevelStart sets the flag.
        if (!_levelStarted)
        {
            return;
        }

        // Don't change X its for level end
        float fakeVelocity = 0f;

        Mathf.SmoothDamp(transform.localPosition.y, _desiredYPosition, ref fakeVelocity, 0.05f);
        // The desired Y is passed to the transform manager as an upward change every frame.
        _transformManager.ChangePositionBy(_desiredYPosition * Vector2.up);

        fakeVelocity = 0f;

        Mathf.SmoothDamp(transform.localRotation.eulerAngles.x, _desiredXRotation, ref fakeVelocity, 0.1f);
        _transformManager.ChangeRotationBy(Vector3.right * _desiredXRotation);
    }

    protected override void OnLevelStart()
    {
        StartCoroutine("IdleMovement");
        StartRotationAfterOffset(RotationSinOffset);
        _levelStarted = true;
    }

    private IEnumerator IdleMovement()
    {
        float movementTime = 0f;
        // Runs one period, then restarts itself so the bob repeats without end.
        while (movementTime <= MovementPeriod)
        {
            _desiredYPosition = GetMovementPositionInTime(movementTime);

            yield return new WaitForEndOfFrame();

            movementTime += Time.deltaTime;
        }

        StartCoroutine("IdleMovement");
    }

    private void StartRotationAfterOffset(float time)
    {
        Invoke("StartIdleRotation", time);
    }

    private void StartIdleRotation()
    {
        StartCoroutine("IdleRotation");
    }

    IEnumerator IdleRotation()
    {
        float rotationTime = 0f;
        while (rotationTime <= RotationPeriod)
        {
            _desiredXRotation = GetRotationAngleInTime(rotationTime);

            yield return new WaitForEndOfFrame();

            rotationTime += Time.deltaTime;
        }

        StartCoroutine("IdleRotation");
    }

    private float GetMovementPositionInTime(float time)
    {
        // Time maps to 0..1 of the period: at 0 the cosine is 1 and at half the period it is -1,
        // so with defaults the offset goes from 0.1 to -0.1 and back.
        float lerpValue = Mathf.InverseLerp(0f, MovementPeriod, time);
        return Mathf.Cos(2f * Mathf.PI * lerpValue) * MovementAmplitude * _movementAmplitudeNormalizeRate;
    }

    private float GetRotationAngleInTime(float time)
    {
        float lerpValue = Mathf.InverseLerp(0f, RotationPeriod, time);
        return Mathf.Cos(2f * Mathf.PI * lerpValue) * RotationAmplitude * _rotationAmplitudeNormalizeRate;
    }
}
