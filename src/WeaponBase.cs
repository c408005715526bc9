/*
 * Base for player weapons. Subclasses implement OnShoot and report whether a shot fired. They
 * share OnHit, which plays hit or miss effects from the current weapon by the tag of what was
 * struck, plus pooled particle and one-shot sound helpers.
 */
using UnityEngine;

public abstract class WeaponBase : MonoBehaviour
{
    public PlayerController playerController;

    public abstract Enums.CanShoot OnShoot();

    internal void OnHit(GameObject hitGameobject, Vector3 hitPos)
    {
        if (hitGameobject.CompareTag(Tag.NumberCube))
        {
            // Moves the particles half a unit right of the hit point.
            hitPos.x += 0.5f;
            PlaySound(playerController.currentWeapon.hitSound);
            InstatiateParticles(playerController.currentWeapon.hitParticlePrefab, hitPos, LevelAssetsManager.instance.LevelPrefab.transform);
            // Notifies the NumberCube above the hit object before destroying the object that
            // carries the collider.
            hitGameobject.GetComponentInParent<NumberCube>().OnLaserHit();
            UnityEngine.Object.Destroy(hitGameobject);
        }
        else if (hitGameobject.CompareTag(Tag.TowerRock))
        {
            PlaySound(playerController.currentWeapon.misshitSound);
            InstatiateParticles(playerController.currentWeapon.misshitParticlePrefab, hitPos, LevelAssetsManager.instance.LevelPrefab.transform);
        }
        else if (hitGameobject.CompareTag(Tag.Obstacle))
        {
            PlaySound(playerController.currentWeapon.misshitSound);
            InstatiateParticles(playerController.currentWeapon.misshitParticlePrefab, hitPos, LevelAssetsManager.instance.LevelPrefab.transform);
        }
    }

    internal void InstatiateParticles(ParticlePoolObject particlePrefab, Vector3 position, Transform parent)
    {
        // A null prefab is skipped without spawning anything.
        if (!(particlePrefab == null))
        {
            ParticlePoolObject pooledInstance = particlePrefab.GetPooledInstance<ParticlePoolObject>();
            if (pooledInstance != null)
            {
                pooledInstance.SetParameters(position, parent);
            }
            else
            {
                Debug.Log("Problem z pobranie particla z pool");
            }
        }
    }

    internal void PlaySound(AudioClip clip)
    {
        FxSoundManager.instance.PlayFxOnce(clip);
    }
}
