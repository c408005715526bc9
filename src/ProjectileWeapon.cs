/*
 * Fires series of pooled projectiles while enforcing a per-second fire rate. OnShoot checks the
 * cooldown, and Shoot plays the shot sound, spawns particles and updates the power-up usage
 * display. A coroutine then launches numberOfShotsInSeries projectiles, spaced by
 * projectileFireRate seconds. Each projectile in the series is scaled by the seriesScale curve.
 */
using System.Collections;
using UnityEngine;

public class ProjectileWeapon : WeaponBase
{
    public Weapon weaponSO;

    private float timeToFire;

    public override Enums.CanShoot OnShoot()
    {
        // A fireRate of 0 removes the cooldown. Otherwise it is shots per second: 2 allows one
        // shot every 0.5 s.
        if (playerController.currentWeapon.fireRate == 0f)
        {
            Shoot();
            return Enums.CanShoot.yes;
        }
        if (Time.time > timeToFire)
        {
            timeToFire = Time.time + 1f / playerController.currentWeapon.fireRate;
            Shoot();
            return Enums.CanShoot.yes;
        }
        return Enums.CanShoot.no;
    }

    protected virtual void Shoot()
    {
        FxSoundManager.instance.PlayFxOnce(playerController.currentWeapon.shotSound);
        InstatiateParticles(playerController.currentWeapon.shotParticlePrefab, transform.position, transform);
        // Passes currentAmmo - 1 and the special weapon's ammo count to the antyTurretGun usage
        // display.
        PowerupControlls.instance.SetUsageByNumber(Enums.PowerUpType.antyTurretGun, playerController.currentAmmo - 1, playerController.numberOfAmmoInSpecialWeapon);
        StartCoroutine(ShootingSeries());
    }

    private IEnumerator ShootingSeries()
    {
        // Once filled from the current weapon, weaponSO is kept for later series.
        if (weaponSO == null)
        {
            weaponSO = playerController.currentWeapon;
        }
        int projCount = weaponSO.numberOfShotsInSeries;
        while (projCount > 0)
        {
            projCount--;
            // A plain projectile prefab takes priority over the three-level prefab.
            if (weaponSO.projectilePrefab != null)
            {
                Projectile pooledInstance = weaponSO.projectilePrefab.GetPooledInstance<Projectile>();
                pooledInstance.transform.position = transform.position;
                // After the decrement, the curve is sampled from 1 down to 1/n. With 3 shots the
                // samples are 1, 2/3 and 1/3.
                float scale = weaponSO.seriesScale.Evaluate((projCount + 1f) / weaponSO.numberOfShotsInSeries);
                pooledInstance.transform.localScale = new Vector3(scale, scale, 1f);
                pooledInstance.GetComponent<Projectile>().StartProjectile(this, weaponSO.projectilePower, weaponSO.projectileLifeTime);
            }
            else if (weaponSO.projectileThreeLevelPrefab != null)
            {
                ProjectileThreeLevel threeLevelProjectile = weaponSO.projectileThreeLevelPrefab.GetPooledInstance<ProjectileThreeLevel>();
                threeLevelProjectile.transform.position = transform.position;
                threeLevelProjectile.GetComponent<Projectile>().StartProjectile(this, weaponSO.projectilePower, weaponSO.projectileLifeTime);
            }
            else
            {
                Debug.LogError("Brak prefaba w Weapon");
            }
            InstatiateParticles(playerController.currentWeapon.reloadParticlePrefab, transform.position, transform);
            // Waits projectileFireRate seconds between shots in a series, including after the last
            // one.
            yield return new WaitForSeconds(weaponSO.projectileFireRate);
        }
    }
}
