/*
 * Shakes the camera by repeatedly resetting it to its start position and adding a random offset
 * through CameraTransformManager. A hit shake lasts Duration seconds and runs on laser hits and
 * tower hits, or after a player up or down move. A separate shake loop runs while level speed is
 * at or above LevelSpeedToStartShaking.
 */
using UnityEngine;

[RequireComponent(typeof(CameraTransformManager))]
public class CameraShake : MonoBehaviour
{
    [Header("Hit shake")]
    [SerializeField]
    private float Amplitude = 0.025f;
    [SerializeField]
    private float Duration = .5f;
    [SerializeField]
    private float ShakeRate = 0.01f;

    [Header("High speed shake")]
    [SerializeField]
    private float LevelSpeedToStartShaking = 10f;
    [SerializeField]
    private float SpeedShakeAmplitude = 0.02f;
    [SerializeField]
    private float SpeedShakeShakeRate = .005f;

    private bool _isHighSpeedShaking;
    private Vector3 _startPosition;
    private float _startRotationX;

    private float _remainingShakeDuration;
    private CameraTransformManager _transformManager;
    private LevelSpeedManager _levelSpeedManager;

    // Use this for initialization
    void Start()
    {
        _startPosition = transform.localPosition;
        _startRotationX = transform.localRotation.eulerAngles.x;
        _transformManager = GetComponent<CameraTransformManager>();
        _levelSpeedManager = FindObjectOfType<LevelSpeedManager>();

        Messenger.AddListener(Message.LaserHit, Shake);
        Messenger.AddListener(Message.PlayerHitTower, Shake);

        Messenger.AddListener<float>(Message.LevelSpeedChanged, ReactToLevelSpeedChange);
        Messenger.AddListener<float>(Message.PlayerHitUpOrDown, OnPlayerHitUpOrDown);
    }

    // Update is called once per frame
    void Update()
    {
        // Counts the hit shake down; when it runs out, the position reset is scheduled through
        // Invoke.
        if (_remainingShakeDuration > 0f)
        {
            _remainingShakeDuration -= Time.deltaTime;
            if (_remainingShakeDuration <= 0f)
            {
                Invoke("ResetPosition", 0f);
            }
        }

        if (_remainingShakeDuration <= 0f)
        {
            StopShake();
            // Clamping to exactly 0 marks the shake as idle, which the equality test in Shake
            // relies on.
            _remainingShakeDuration = 0f;
        }
    }

    private void ReactToLevelSpeedChange(float percentageSpeedChange)
    {
        if (_levelSpeedManager.LevelSpeed >= LevelSpeedToStartShaking)
        {
            // The flag prevents a second InvokeRepeating when speed changes while already shaking.
            if(!_isHighSpeedShaking)
            {
                HighSpeedShake();
            }
        }
        else
        {
            if (_isHighSpeedShaking)
            {
                StopSpeedShake();
            }
        }
    }

    private void OnPlayerHitUpOrDown(float positionChangeTime)
    {
        // Delays the shake by the duration of the player's position change.
        Invoke("Shake", positionChangeTime);
    }

    private void HighSpeedShake()
    {
        InvokeRepeating("StartSpeedShake", 0f, SpeedShakeShakeRate);
        _isHighSpeedShaking = true;
    }

    private void StartSpeedShake()
    {
        ResetPosition();
        _transformManager.ChangePositionBy(Random.insideUnitSphere * SpeedShakeAmplitude);
    }

    private void StopSpeedShake()
    {
        CancelInvoke("StartSpeedShake");
        _isHighSpeedShaking = false;
        ResetPosition();
    }

    public void Shake()
    {
        // Starts the repeat only when idle; a hit during a shake just restarts the Duration
        // countdown.
        if (_remainingShakeDuration == 0f)
        {
            InvokeRepeating("StartShake", 0f, ShakeRate);
        }

        _remainingShakeDuration = Duration;
    }

    private void StartShake()
    {
        ResetPosition();
        // Each tick snaps back to the start, then adds a random offset of up to Amplitude.
        _transformManager.ChangePositionBy(Random.insideUnitSphere * Amplitude);
    }

    private void StopShake()
    {
        CancelInvoke("StartShake");
    }

    private void ResetPosition()
    {
        // Moves back by the difference with z removed: start (0, 0, -10) and current (0.02, -0.01,
        // -10) give a move of (-0.02, 0.01, 0).
        var diff = _startPosition - transform.localPosition;
        var diffWithoutZ = diff - diff.z * Vector3.forward;
        _transformManager.ChangePositionBy(diffWithoutZ);
    }
}
