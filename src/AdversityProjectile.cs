/*
 * Moves a pooled enemy projectile each physics step while the level runs, and decides what happens
 * on contact. Shields (the shield object or a player with the anti-projectile state) deflect it
 * back to the right for 0.8 s before removal. A player with a normal shield absorbs it, and other
 * colliders remove it, spawning a hit particle. Removal always ends in ReturnToPool.
 */
using UnityEngine;

public class AdversityProjectile : PooledObject
{
    [HideInInspector]
    public float Velocity;
    public GameObject PlayerHitParticle;
    [HideInInspector]
    public Vector3 movementVector;
    private Rigidbody2D _rigidbody;
    public float particleShiftX = -0.5f;

    void Start()
    {
        this._rigidbody = GetComponent<Rigidbody2D>();
        // Outside boss levels the projectile always flies left. On boss levels movementVector
        // keeps whatever value it already holds.
        if (LevelManager.instance.LevelType != Enums.LevelType.Boss)
            movementVector = Vector3.left;
    }

    private void FixedUpdate()
    {
        if (LevelManager.instance.IsLevelRunning)
        {
            // The step is movementVector × Velocity × fixedDeltaTime. movementVector is not
            // normalized, so after a bounce the speed is 0.6 to about 0.92 × Velocity.
            Vector3 position = transform.position + movementVector * Velocity * Time.fixedDeltaTime;
            _rigidbody.MovePosition(position);
        }
    }

    /// <summary>
    /// A player with neither shield state is ignored here. Player projectiles pass through, and any
    /// other tag removes the projectile.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(Tag.AntiProjectileShield))
        {
            ProjectileBounce();
        }
        else if (other.CompareTag(Tag.Player))
        {
            var player = other.GetComponent<PlayerController>();
            if (player.AntiProjectileIsOn)
            {
                ProjectileBounce();
            }
            else if (player.shieldIsOn)
            {
                DestroyProjectile(other.transform);
            }
        }
        else if (!other.CompareTag(Tag.PlayerNormalProjectile)) 
            DestroyProjectile(other.transform);
    }

    private void ProjectileBounce()
    {
        // Worked example: randY 0.6 gives an angle of 45°, so the rotation is 225°, flipped 180°
        // from the new travel direction.
        float randY = Random.Range(-0.7f, 0.7f);
        movementVector = new Vector3(0.6f, randY, 0);
        float angle = Mathf.Atan2(movementVector.y, movementVector.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, angle + 180);

        // Invoke by name reaches the parameterless overload, which parents the particle to the
        // level prefab.
        Invoke("DestroyProjectile", 0.8f);
    }

    /// <summary>
    /// The particle is parented to the collider that was hit, or to the level prefab when no
    /// transform is given. A removal still pending from a bounce is cancelled.
    /// </summary>
    void DestroyProjectile(Transform parent)
    {
        CancelInvoke("DestroyProjectile");
        if (PlayerHitParticle != null)
        {
            if (parent == null)
            {
                Instantiate(PlayerHitParticle, transform.position + new Vector3(particleShiftX, 0, 0), Quaternion.identity, LevelAssetsManager.instance.LevelPrefab.transform);
            }
            else
            {
                Instantiate(PlayerHitParticle, transform.position + new Vector3(particleShiftX, 0, 0), Quaternion.identity, parent);
            }
        }
        ReturnToPool();
    }

    void DestroyProjectile()
    {
        if (PlayerHitParticle != null)
        {
            Instantiate(PlayerHitParticle, transform.position + new Vector3(particleShiftX, 0, 0), Quaternion.identity, LevelAssetsManager.instance.LevelPrefab.transform);
        }
        ReturnToPool();
    }
}
