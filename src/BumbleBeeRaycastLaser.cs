/*
 * Gives the raycast laser timeline a fixed ten-point zigzag beam with set widths, plus sounds and
 * particles. Shot begin shows the line, plays clip 4 and spawns shot particles. Each shot step
 * stretches the zigzag toward the hit point as shot time passes. Shot end plays a clip by player
 * position if the target was hit. The post-shot phase blinks the light elements and turns them
 * back on at the end, leaving the rotation as it is.
 */
using System;
using UnityEngine;

public class BumbleBeeRaycastLaser : RaycastLaser
{
    [Header("BasicRaycasterLaser - specific")]
    public GameObject[] LightElemntsToDisable;

    private ParticleSystem _particleSystem;

    private LineRenderer _lineRenderer;

    private AudioSource _audioSource;

    [SerializeField]
    private AudioClip[] _laserAudioClips;

    public float StartWidth = 0.1f;

    public float EndWidth = 0.2f;

    private bool everyTwoFrames;

    private void Start()
    {
        _distanceToRightScreenBound = 25f;
        _lineRenderer = GetComponent<LineRenderer>();
        _audioSource = GetComponent<AudioSource>();
        // Indices 0 to 8 are used by player position, so fewer than nine clips throws at startup.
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
        // positionCount is not set here, so the line renderer must already hold at least ten
        // positions for points 1 to 9.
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
        // Scales the local hit distance by the elapsed fraction of shotTime; at a quarter of
        // shotTime, the beam reaches a quarter of the way.
        float x = position.x * (time / playerController.currentWeapon.shotTime);
        float worldX = transform.TransformPoint(new Vector2(x, 0f)).x;
        _lineRenderer.startWidth = StartWidth;
        _lineRenderer.endWidth = EndWidth;
        for (int i = 1; i < 10; i++)
        {
            float y = (i % 2 != 0) ? (-0.2f) : 0.2f;
            // Point i is placed at span / (10 - i), alternating at -0.2 and 0.2. With a span of 9,
            // point 1 is at 1, point 5 at 1.8 and point 9 at 9.
            _lineRenderer.SetPosition(i, new Vector3((worldX - _laserStartPoint.x) / (10 - i), y, 0f));
        }
    }

    protected override void OnShootEnd()
    {
        _lineRenderer.enabled = false;
        if (_isTargetHit)
        {
            int playerPosition = UnityEngine.Object.FindObjectOfType<PlayerController>().GetPlayerPosition();
            if (GameManager.instance != null && GameManager.instance.fx)
            {
                // Player position 1 selects clip 0.
                _audioSource.clip = _laserAudioClips[playerPosition - 1];
                _audioSource.Play();
            }
        }
    }

    protected override void DrawPostShoot(float time, Vector2 hitPoint)
    {
        // Skips every other call, halving the blink rate.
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
    }
}
