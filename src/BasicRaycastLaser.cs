/*
 * Draws a zigzag laser for the base raycast laser's shot timeline, filling its hooks for shot
 * begin and end, per-step shot drawing and the post-shot phase. During the shot, the line renderer
 * has Frequency points and stretches toward the hit point as shot time passes. Its alternating
 * height follows AmplitudeCurve, and the transform rolls around the X axis by Noise. When the shot
 * ends and the target was hit, a clip chosen by the player's position plays. The post-shot phase
 * blinks the light elements, then restores them and the rotation.
 */
using System;
using UnityEngine;

public class BasicRaycastLaser : RaycastLaser
{
    [Header("BasicRaycasterLaser - specific")]
    public GameObject[] LightElemntsToDisable;

    private ParticleSystem _particleSystem;

    private LineRenderer _lineRenderer;

    private AudioSource _audioSource;

    [SerializeField]
    private AudioClip[] _laserAudioClips;

    [Header("Parameters")]
    public float MaxAmplitude;

    public AnimationCurve AmplitudeCurve;

    [Space(0.5f)]
    [Range(2f, 50f)]
    public int Frequency;

    [Range(0f, 1f)]
    public float Noise;

    private bool everyTwoFrames;

    private void Start()
    {
        _distanceToRightScreenBound = 25f;
        _lineRenderer = GetComponent<LineRenderer>();
        _audioSource = GetComponent<AudioSource>();
        // Index 4 plays at shot begin and indices 0 to 8 are picked by player position in
        // OnShootEnd. With fewer than nine clips, Start throws an ArgumentException instead of
        // failing in the middle of a shot.
        if (_laserAudioClips.Length < 9)
        {
            throw new ArgumentException("Dodaj wszystkie klipy dźwięku dla lasera dupo");
        }
    }

    protected override void OnPreShootBegin()
    {
    }

    protected override void OnShootBegin()
    {
        // The point count must be set before DrawShoot, which writes points 1 to Frequency - 1;
        // point 0 is never written here.
        _lineRenderer.positionCount = Frequency;
        _lineRenderer.enabled = true;
        if (GameManager.instance != null && GameManager.instance.fx)
        {
            _audioSource.clip = _laserAudioClips[4];
            _audioSource.Play();
        }
        InstatiateParticles(playerController.currentWeapon.shotParticlePrefab, transform.position, transform);
    }

    protected override void DrawShoot(float time, Vector2 hitPoint)
    {
        Vector3 position = transform.InverseTransformPoint(hitPoint);
        // The beam grows linearly with elapsed shot time: halfway through shotTime, x is half the
        // local distance to the hit point.
        float x = position.x * (time / playerController.currentWeapon.shotTime);
        float worldX = transform.TransformPoint(new Vector2(x, 0f)).x;
        for (int i = 1; i < Frequency; i++)
        {
            // InverseLerp maps i from 1..Frequency onto 0..1 to sample the amplitude curve; with
            // Frequency 10, point 5 samples at about 0.44.
            float curvePosition = Mathf.InverseLerp(1f, Frequency, i);
            float amplitude = AmplitudeCurve.Evaluate(curvePosition) * MaxAmplitude;
            float y = (i % 2 != 0) ? (0f - amplitude) : amplitude;
            // Point i sits at span / (Frequency - i). With Frequency 10 and a span of 9, point 1
            // is at 1, point 5 at 1.8 and point 9 at 9, so points crowd near the start. Odd points
            // go below the axis and even points above.
            _lineRenderer.SetPosition(i, new Vector3((worldX - _laserStartPoint.x) / (Frequency - i), y, 0f));
        }
        // Rolls 5000 * Noise degrees per second; OnPostShootEnd sets the rotation back to
        // identity.
        transform.Rotate(Vector3.right, 5000f * Noise * Time.deltaTime);
    }

    protected override void OnShootEnd()
    {
        _lineRenderer.enabled = false;
        if (_isTargetHit)
        {
            int playerPosition = UnityEngine.Object.FindObjectOfType<PlayerController>().GetPlayerPosition();
            if (GameManager.instance != null && GameManager.instance.fx)
            {
                // Position 1 plays clip 0, so positions are expected to be in 1..9.
                _audioSource.clip = _laserAudioClips[playerPosition - 1];
                _audioSource.Play();
            }
        }
    }

    protected override void DrawPostShoot(float time, Vector2 hitPoint)
    {
        // Lights toggle only on every second call, so the blink runs at half the rate of the fixed
        // steps that drive this hook.
        if (everyTwoFrames)
        {
            everyTwoFrames = !everyTwoFrames;
            return;
        }
        everyTwoFrames = true;
        foreach (GameObject lightElement in LightElemntsToDisable)
        {
            lightElement.SetActive(!lightElement.activeSelf);
        }
    }

    protected override void OnPostShootBegin()
    {
        // All lights start off, so the first toggle turns them on.
        foreach (GameObject lightElement in LightElemntsToDisable)
        {
            lightElement.SetActive(false);
        }
        InstatiateParticles(playerController.currentWeapon.reloadParticlePrefab, transform.position, transform);
    }

    protected override void OnPostShootEnd()
    {
        foreach (GameObject lightElement in LightElemntsToDisable)
        {
            lightElement.SetActive(true);
        }
        transform.rotation = Quaternion.identity;
    }
}
