/*
 * Fires pooled projectiles leftward on a repeating timer started when the component is enabled,
 * with speed and rate scaled by the level's speed multiplier.
 */
using UnityEngine;

public class Turret : LevelComponent
{
    public AdversityProjectile ProjectilePrefab;

    [SerializeField]
    private float projectileVelocity = 3f;

    [SerializeField]
    private float fireRate = 1f;

    [SerializeField]
    [Tooltip("Do rozsynchronizowania dział")]
    private float shootDelay;

    /// <summary>
    /// Seconds between shots, since fireRate is shots per second.
    /// </summary>
    private float _reversedFireRate { get { return 1f / fireRate; } }

    private bool _speedMultiplied;



    /// <summary>
    /// Spawns each shot 0.5 up and 0.9 left of the turret, parented to it and moving left at
    /// projectileVelocity.
    /// </summary>
    void Shoot() {
        var projectile = ProjectilePrefab.GetPooledInstance<AdversityProjectile>();
        projectile.transform.position = transform.position + 0.5f * Vector3.up + 0.9f * Vector3.left;
        projectile.transform.rotation = transform.rotation;
        projectile.transform.parent = transform;
        projectile.movementVector = Vector3.left;
        projectile.Velocity = projectileVelocity;
    }

    /// <summary>
    /// Example: fireRate 1 and multiplier 2 give an interval of 0.5 s. The first shot comes after
    /// shootDelay seconds, which lets turrets be offset from each other. Enabling again keeps the
    /// scaled speed and rate and restarts the timer.
    /// </summary>
    protected override void OnComponentEnable()
    {
        if (!_speedMultiplied)
        {
            projectileVelocity = projectileVelocity * LevelSpeedManager.instance.SpeedMultiplier;
            fireRate = fireRate * LevelSpeedManager.instance.SpeedMultiplier;
            _speedMultiplied = true;
        }
        CancelInvoke("Shoot");
        InvokeRepeating("Shoot", shootDelay, _reversedFireRate);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        
    }
}
