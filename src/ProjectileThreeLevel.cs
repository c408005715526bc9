/*
 * Flies like a normal projectile until smallProjectileSpawnTime has passed while moving. It then
 * spawns three small pooled projectiles at its position: one slides up, one flies straight and one
 * slides down. Afterwards it returns itself to the pool.
 */
using UnityEngine;

public class ProjectileThreeLevel : Projectile
{
    public Projectile smallProjectilePrefab;

    public float smallProjectileSpawnTime;

    private float timer;

    private void Update()
    {
        // isMoving is set by StartProjectile and cleared after the split, so the split happens
        // once per launch.
        if (isMoving)
        {
            timer += Time.deltaTime;
            if (timer >= smallProjectileSpawnTime)
            {
                SpawnThreeProjectiles();
                isMoving = false;
            }
        }
    }

    private void SpawnThreeProjectiles()
    {
        Projectile upperProjectile = smallProjectilePrefab.GetPooledInstance<Projectile>();
        upperProjectile.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        // Power and lifetime come from this projectile's weaponSO asset, not from the values it
        // was launched with.
        upperProjectile.StartProjectile(projWeapon, weaponSO.projectilePower, weaponSO.projectileLifeTime);
        // The upper and lower copies start at the same point and slide 1 unit up or down over 0.2
        // s, fanning the three shots out.
        upperProjectile.AnimateYPos(1, 0.2f);
        Projectile middleProjectile = smallProjectilePrefab.GetPooledInstance<Projectile>();
        middleProjectile.transform.position = transform.position;
        middleProjectile.StartProjectile(projWeapon, weaponSO.projectilePower, weaponSO.projectileLifeTime);
        Projectile lowerProjectile = smallProjectilePrefab.GetPooledInstance<Projectile>();
        lowerProjectile.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        lowerProjectile.StartProjectile(projWeapon, weaponSO.projectilePower, weaponSO.projectileLifeTime);
        lowerProjectile.AnimateYPos(-1, 0.2f);
        // Resets the timer so the pooled instance splits on schedule again after its next launch.
        timer = 0f;
        isMoving = false;
        ReturnToPool();
        isInPool = true;
    }
}
