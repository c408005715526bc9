/*
 * Runs a pooled 2D projectile: StartProjectile pushes it right and marks it live. On entering a
 * trigger with a relevant tag, it notifies any power-up, boss or minion component above the hit
 * object. It then passes the hit to its weapon, broadcasts LaserHit and returns to the pool.
 * Leaving the camera view also returns it. The isInPool flag keeps those two exits from returning
 * it twice.
 */
using System.Collections;
using UnityEngine;

public class Projectile : PooledObject
{
    public Weapon weaponSO;

    protected ProjectileWeapon projWeapon;

    private float projectilePower;

    private Rigidbody2D rig2d;

    private SpriteRenderer spriteRend;

    protected bool isMoving;

    protected bool isInPool;

    private void Awake()
    {
        rig2d = GetComponent<Rigidbody2D>();
        spriteRend = GetComponent<SpriteRenderer>();
        // Falls back to a child renderer when the sprite is drawn by a child object.
        if (spriteRend == null)
        {
            spriteRend = GetComponentInChildren<SpriteRenderer>();
        }
    }

    public void StartProjectile(ProjectileWeapon projectileWeapon, float weaponPower, float lifeTime)
    {
        spriteRend.enabled = true;
        projWeapon = projectileWeapon;
        projectilePower = weaponPower;
        // A single AddForce in the default Force mode, so the resulting speed depends on
        // weaponPower and the body's mass.
        rig2d.AddForce(Vector2.right * weaponPower);
        isMoving = true;
        isInPool = false;
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        // Coins, turret projectiles, power-ups, vertical speed boosts and untagged objects are
        // passed through, and the projectile keeps flying.
        if (!(collision.gameObject.tag == Tag.Coin) && !(collision.gameObject.tag == Tag.TurretProjectile) && !(collision.gameObject.tag == Tag.PowerUp) && !(collision.gameObject.tag == Tag.VerticalSpeedBoost) && !(collision.gameObject.tag == Tag.Untagged))
        {
            GameObject hitObject = collision.gameObject;
            Vector3 position = transform.position;
            // Each component is looked up separately, so an object carrying several of them gets
            // every matching Interact call.
            DestroyablePowerUp powerUp = hitObject.GetComponentInParent<DestroyablePowerUp>();
            if (powerUp != null)
            {
                powerUp.Interact(projWeapon);
            }
            BossOneController bossOne = hitObject.GetComponentInParent<BossOneController>();
            if (bossOne != null)
            {
                bossOne.Interact(projWeapon);
            }
            BossTwoController2 bossTwo = hitObject.GetComponentInParent<BossTwoController2>();
            if (bossTwo != null)
            {
                bossTwo.Interact(projWeapon);
            }
            BossTwoMinion2 minion = hitObject.GetComponentInParent<BossTwoMinion2>();
            if (minion != null)
            {
                minion.Interact(projWeapon);
            }
            // Uses the projectile's position at the moment of contact, not the hit object's.
            projWeapon.OnHit(hitObject, position);
            Messenger.Broadcast(Message.LaserHit);
            DestroyMe();
        }
    }

    public void AnimateYPos(int yOffset, float animTime)
    {
        StartCoroutine(AnimateYPosCoroutine(yOffset, animTime));
    }

    private IEnumerator AnimateYPosCoroutine(int yOffset, float animTime)
    {
        float timer = 0f;
        float startY = transform.position.y;
        // yOffset is in world units. From y 3 with an offset of 1 over 0.2 s, the projectile ends
        // at y 4, since Lerp clamps the last step past 1.
        float endY = startY + yOffset;
        float currentY = 0f;
        while (timer < animTime)
        {
            timer += Time.deltaTime;
            currentY = Mathf.Lerp(startY, endY, timer / animTime);
            transform.position = new Vector3(transform.position.x, currentY, transform.position.z);
            yield return null;
        }
    }

    private void OnBecameInvisible()
    {
        Debug.Log("Projectile - OnBecameInvisible");
        // Stops the body and hides the sprite, so a reused instance starts still and
        // StartProjectile shows it again.
        rig2d.velocity = Vector2.zero;
        spriteRend.enabled = false;
        DestroyMe();
    }

    private void DestroyMe()
    {
        Debug.Log("Destroy Projectile " + Time.frameCount);
        // A hit and leaving view can both call this; StartProjectile clears the flag when the
        // object is reused.
        if (!isInPool)
        {
            ReturnToPool();
            isInPool = true;
        }
    }

    internal void InstatiateParticles(GameObject particlePrefab, Vector3 position)
    {
        // Parents the particles to the level prefab so they stay with level content rather than
        // the projectile.
        UnityEngine.Object.Instantiate(particlePrefab, position, Quaternion.identity, LevelAssetsManager.instance.LevelPrefab.transform);
    }
}
