using UnityEngine;

public class ProjectileThreeLevel : Projectile
{
    public Projectile smallProjectilePrefab;

    public float smallProjectileSpawnTime;

    private float timer;

    private void Update()
    {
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
        Projectile pooledInstance = smallProjectilePrefab.GetPooledInstance<Projectile>();
        pooledInstance.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z);
        pooledInstance.StartProjectile(projWeapon, weaponSO.projectilePower, weaponSO.projectileLifeTime);
        pooledInstance.AnimateYPos(1, 0.2f);
        Projectile pooledInstance2 = smallProjectilePrefab.GetPooledInstance<Projectile>();
        pooledInstance2.transform.position = base.transform.position;
        pooledInstance2.StartProjectile(projWeapon, weaponSO.projectilePower, weaponSO.projectileLifeTime);
        Projectile pooledInstance3 = smallProjectilePrefab.GetPooledInstance<Projectile>();
        pooledInstance3.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z);
        pooledInstance3.StartProjectile(projWeapon, weaponSO.projectilePower, weaponSO.projectileLifeTime);
        pooledInstance3.AnimateYPos(-1, 0.2f);
        timer = 0f;
        isMoving = false;
        ReturnToPool();
        isInPool = true;
    }
}
