/*
 * Holds one weapon's settings as an asset, created from the Inventory menu. Projectile weapons
 * read the series and projectile fields, raycast lasers read the phase timings, and both read the
 * shared particles and sounds.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Inventory/New weapon", order = 1)]
public class Weapon : ScriptableObject
{
    [Header("Basic info")]
    public Enums.WeaponType weaponType;

    public Sprite weaponIcon;

    [Header("Shooting")]
    public float fireRate;

    public int numberOfShotsInSeries;

    public float projectileFireRate;

    /// <summary>
    /// The three phase lengths add up to the duration of one laser shot.
    /// </summary>
    public float preShotTime;

    public float shotTime;

    public float postShotTime;

    [Header("Projectile")]
    public Projectile projectilePrefab;

    public ProjectileThreeLevel projectileThreeLevelPrefab;

    public AnimationCurve seriesScale;

    public float projectilePower = 100f;

    public float projectileLifeTime = 1f;

    [Header("Weapon assets")]
    public ParticlePoolObject shotParticlePrefab;

    public ParticlePoolObject reloadParticlePrefab;

    public ParticlePoolObject hitParticlePrefab;

    public ParticlePoolObject misshitParticlePrefab;

    public AudioClip shotSound;

    public AudioClip flySound;

    public AudioClip hitSound;

    public AudioClip misshitSound;
}
