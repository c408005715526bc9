/*
 * Plays a recoil on each PlayerUsedWeapon message: a coroutine sets the desired X and Z angles
 * over AnimationTime, and Update passes them to CameraTransformManager while the animation flag is
 * set.
 */
using System.Collections;
using UnityEngine;

public class CameraShootRecoil : MonoBehaviour
{
    public AnimationCurve RotationRatioCurve;

    public float AnimationTime = 2f;
    public float MaxAngle = 30f;

    private float _startRotationX;
    private float _desiredXRotation;

    private float _startRotationZ;
    private float _desiredZRotation;
    private float _maxZAngle = 1f;

    private bool _isAnimating;

    private CameraTransformManager _transformManager;

    // Use this for initialization
    void Start()
    {
        _startRotationX = transform.localRotation.eulerAngles.x;
        _desiredXRotation = _startRotationX;

        _startRotationZ = transform.localRotation.eulerAngles.z;
        _desiredZRotation = _startRotationZ;

        _transformManager = GetComponent<CameraTransformManager>();
        Messenger.AddListener(Message.PlayerUsedWeapon, OnWeaponShot);
    }

    // Update is called once per frame
    void Update()
    {
        if (!_isAnimating)
        {
            return;
        }

        _transformManager.ChangeRotation(new Vector3(_desiredXRotation, 0f, _desiredZRotation));
    }

    private void OnWeaponShot()
    {
        StartCoroutine("ShootShake");
    }

    private IEnumerator ShootShake()
    {
        _isAnimating = true;

        float shakeTime = 0f;

        float zRotation = Random.Range(0f, _maxZAngle);
        // Integer Random.Range(-1, 1) returns -1 or 0, so either sign is equally likely.
        int zRotationDirection = Random.Range(-1, 1) == 0 ? 1 : -1;

        while (shakeTime <= AnimationTime)
        {
            float shakeTimeLerp = Mathf.InverseLerp(0f, AnimationTime, shakeTime);
            float actualRotationRate = RotationRatioCurve.Evaluate(shakeTimeLerp) * MaxAngle;

            // X tilts back from its start angle by the curve value times MaxAngle.
            float actualRotation = _startRotationX + (-1f * actualRotationRate);

            _desiredXRotation = actualRotation;

            // Z rises to zRotation in the first quarter and returns to 0 by half time; after that
            // InverseLerp clamps to 1 and Z stays 0. With AnimationTime 2 the peak comes at 0.5 s.
            if (shakeTimeLerp <= 0.25)
            {
                // 0 t0 0.25
                _desiredZRotation = Mathf.Lerp(0f, zRotation, shakeTimeLerp * 4f);
            }
            else
            {
                // 0.25 to 0.5
                float time = Mathf.InverseLerp(0.25f, 0.5f, shakeTimeLerp);
                _desiredZRotation = Mathf.Lerp(zRotation, 0f, time);
            }

            _desiredZRotation *= zRotationDirection;

            yield return new WaitForEndOfFrame();

            shakeTime += Time.deltaTime;
        }

        // After the loop X returns to its start, and the flag stays set for one more frame so
        // Update applies it.
        _desiredXRotation = _startRotationX;

        yield return new WaitForEndOfFrame();
        _isAnimating = false;
    }
}
