/*
 * Aims and fires the boss's lasers. The controller sets PlayerPosition, calls MoveLasers to turn
 * each laser toward it, then calls Shoot. After preShootTime this fires one random laser or, after
 * ChangeDifficulty, all three, each spawning a projectile pushed toward the target.
 * ShootAnimationTime is how long the controller waits for a shot.
 */
using UnityEngine;

public class BossOneLaser : MonoBehaviour
{
    public Rigidbody2D ProjectilePrefab;
    public ParticleSystem WarmupParticleSystem;
    public Transform[] LaserTransforms;
    public Vector2[] ShootPositions;
    public float firePower;
    bool _difficultyChanged;
    public float preShootTime = .1f;
    public float shootTime = .1f;
    public float postShootTime = .1f;

    public Vector3 PlayerPosition { get; set; }

    public float ShootAnimationTime
    {
        // With the defaults, 0.1 + 0.1 + 0.1 = 0.3 s.
        get { return preShootTime + shootTime + postShootTime; }
    }

    public void Shoot()
    {
        StartCoroutine("ShootCoroutine");
    }

    public void ChangeDifficulty()
    {
        _difficultyChanged = true;
    }
    public void MoveLasers(float animationTime)
    {
        foreach (var laserTransform in LaserTransforms)
        {
            Vector2 diff = (Vector2)PlayerPosition - (Vector2)laserTransform.position;
            float distance = diff.magnitude;
            Vector2 direction = diff / distance;
            // Adding 180° turns the laser's local +x away from the target, so its -x side faces
            // the player. A target straight to the left gives 180 + 180 = 360°, which is the same
            // as 0°.
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 180;
            iTween.RotateTo(laserTransform.gameObject, Quaternion.AngleAxis(angle, Vector3.forward).eulerAngles, animationTime);
        }
    }

    System.Collections.IEnumerator ShootCoroutine()
    {
        yield return new WaitForSeconds(preShootTime);
        if (!_difficultyChanged)
        {
            // The integer Range gives 0 to 2, so LaserTransforms and ShootPositions need at least
            // three entries.
            var laserToShoot = UnityEngine.Random.Range(0, 3);
            FireFromLaser(laserToShoot);
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                FireFromLaser(i);
            }
        }
        yield return new WaitForSeconds(shootTime + postShootTime);
    }

    private void FireFromLaser(int laserNumber)
    {
        // ShootPositions are in the laser's local space. Direction is measured from this muzzle
        // point, not from the laser's pivot.
        Vector3 shootPosition = LaserTransforms[laserNumber].transform.TransformPoint(ShootPositions[laserNumber]);
        Rigidbody2D projectile = Instantiate(ProjectilePrefab, shootPosition, transform.rotation);
        Vector2 diff = (Vector2)PlayerPosition - (Vector2)shootPosition;
        float distance = diff.magnitude;
        Vector2 direction = diff / distance;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 180;
        projectile.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        float laserConstant = 10f;
        // The push is direction × firePower × 10, applied once with the default force mode.
        projectile.AddForce(direction * firePower * laserConstant);
    }
}
