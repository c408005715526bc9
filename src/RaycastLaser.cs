/*
 * Runs a laser shot as a timed coroutine split into pre-shot, shot and post-shot phases from the
 * current weapon's timings. At every fixed step it raycasts right from the player and picks the
 * phase by elapsed time. It calls each phase's begin hook once, then the phase's draw hook with
 * the time elapsed inside that phase. In the shot phase, the first object hit gets the
 * interaction, the hit effects and a LaserHit broadcast. Subclasses supply the visuals through the
 * virtual hooks and set _distanceToRightScreenBound.
 */
using System.Collections;
using UnityEngine;

public abstract class RaycastLaser : WeaponBase
{
    /// <summary>
    /// Lifts the ray above the player's pivot; 0.5 casts half a unit higher.
    /// </summary>
    public float RaycastYOffset = 0.5f;

    protected float _distanceToRightScreenBound;

    protected bool _isTargetHit;

    protected GameObject _lastHitedTarget;

    protected Vector2 _lastHitPoint;

    private Transform _playerTransform;

    private float _timeToFire;

    protected Vector2 _laserStartPoint
    {
        get;
        private set;
    }

    private void Awake()
    {
        // Needs a PlayerController in the scene when this component wakes.
        _playerTransform = UnityEngine.Object.FindObjectOfType<PlayerController>().transform;
    }

    private void Update()
    {
        // Time since the last shot, counted from load or from the last reset in OnShoot.
        _timeToFire += Time.deltaTime;
    }

    public override Enums.CanShoot OnShoot()
    {
        if (playerController.currentWeapon.fireRate == 0f)
        {
            StartCoroutine(ShootCoroutine());
            return Enums.CanShoot.yes;
        }
        // Here fireRate is a minimum interval in seconds, compared with the time counted in
        // Update; a fireRate of 0 skips the check.
        if (_timeToFire >= playerController.currentWeapon.fireRate)
        {
            StartCoroutine(ShootCoroutine());
            _timeToFire = 0f;
            return Enums.CanShoot.yes;
        }
        return Enums.CanShoot.no;
    }

    private IEnumerator ShootCoroutine()
    {
        float animationStartTime = Time.time;
        // With pre 0.2, shot 0.5 and post 0.3, the shot lasts 1 s.
        float wholeAnimationTime = playerController.currentWeapon.preShotTime + playerController.currentWeapon.shotTime + playerController.currentWeapon.postShotTime;
        bool preShootStarted = false;
        bool preShootEnded = false;
        bool shootStarted = false;
        bool shootEnded = false;
        bool postShootStarted = false;
        bool postShootEnded = false;
        bool interactionOnceFlag = false;
        // Each step raycasts afresh and then picks a phase. At elapsed 0.4 with the timings above,
        // the shot phase runs and DrawShoot gets a time of 0.2. A phase shorter than one fixed
        // step can be skipped, and then its begin hook is never called.
        while (Time.time - animationStartTime < wholeAnimationTime)
        {
            Vector2 hitPoint;
            GameObject hitGameobject = GetRaycastHitPoint(out hitPoint);
            if (Time.time - animationStartTime < playerController.currentWeapon.preShotTime)
            {
                if (!preShootStarted)
                {
                    OnPreShootBegin();
                    preShootStarted = true;
                }
                DrawPreShoot(Time.time - animationStartTime, hitPoint);
            }
            else if (Time.time - animationStartTime < playerController.currentWeapon.preShotTime + playerController.currentWeapon.shotTime)
            {
                if (!preShootEnded)
                {
                    OnPreShootEnd();
                    preShootEnded = true;
                }
                if (!shootStarted)
                {
                    OnShootBegin();
                    shootStarted = true;
                }
                if (hitGameobject != null)
                {
                    // Only the first hit in the shot phase triggers interaction, so a target is
                    // affected once per shot while the ray keeps touching it.
                    if (!interactionOnceFlag)
                    {
                        _lastHitPoint = hitPoint;
                        LaserInteraction(hitGameobject, hitPoint);
                    }
                    interactionOnceFlag = true;
                }
                DrawShoot(Time.time - animationStartTime - playerController.currentWeapon.preShotTime, hitPoint);
            }
            else if (Time.time - animationStartTime < wholeAnimationTime)
            {
                if (!shootEnded)
                {
                    OnShootEnd();
                    shootEnded = true;
                }
                if (!postShootStarted)
                {
                    OnPostShootBegin();
                    postShootStarted = true;
                }
                DrawPostShoot(Time.time - animationStartTime - playerController.currentWeapon.preShotTime - playerController.currentWeapon.shotTime, hitPoint);
            }
            yield return new WaitForFixedUpdate();
        }
        // Cleared before the fallback OnShootEnd, so a shot that never reached the post phase
        // reports no hit to that hook.
        _isTargetHit = false;
        // Makes sure the shot-end hook runs even when the post phase was skipped.
        if (!shootEnded)
        {
            OnShootEnd();
            shootEnded = true;
        }
        if (!postShootEnded)
        {
            OnPostShootEnd();
            postShootEnded = true;
        }
    }

    private GameObject GetRaycastHitPoint(out Vector2 hitPoint)
    {
        // Recomputed on each call so the beam follows the player; subclasses read it when drawing.
        _laserStartPoint = _playerTransform.position + Vector3.up * RaycastYOffset;
        // Only colliders on the Obstacle and BossEntity layers stop the ray.
        RaycastHit2D raycastHit = Physics2D.Raycast(_laserStartPoint, Vector2.right, _distanceToRightScreenBound, (1 << Layer.Obstacle) | (1 << Layer.BossEntity));
        bool isHit = raycastHit.collider != null;
        if (isHit)
        {
            hitPoint = raycastHit.point;
        }
        else
        {
            // On a miss, the end point is the full ray length to the right of the start.
            hitPoint = _laserStartPoint + new Vector2(_distanceToRightScreenBound, 0f);
        }
        return isHit ? raycastHit.collider.gameObject : null;
    }

    protected virtual void LaserInteraction(GameObject hitGameobject, Vector2 hitPoint)
    {
        _isTargetHit = false;
        // Checks the hit object first, then searches up the hierarchy; _isTargetHit records
        // whether anything reacted.
        ILaserInteractable interactable = hitGameobject.GetComponent<ILaserInteractable>();
        if (interactable != null)
        {
            interactable.Interact(this);
            _isTargetHit = true;
        }
        else
        {
            ILaserInteractable parentInteractable = hitGameobject.GetComponentInParent<ILaserInteractable>();
            if (parentInteractable != null)
            {
                parentInteractable.Interact(this);
                _isTargetHit = true;
            }
        }
        // Hit effects and the broadcast happen whether or not an interactable was found.
        OnHit(hitGameobject, _lastHitPoint);
        Messenger.Broadcast(Message.LaserHit);
    }

    protected virtual void OnPreShootBegin()
    {
    }

    protected virtual void DrawPreShoot(float time, Vector2 hitPoint)
    {
    }

    protected virtual void OnPreShootEnd()
    {
    }

    protected virtual void OnShootBegin()
    {
    }

    protected virtual void DrawShoot(float time, Vector2 hitPoint)
    {
    }

    protected virtual void OnShootEnd()
    {
    }

    protected virtual void OnPostShootBegin()
    {
    }

    protected virtual void DrawPostShoot(float time, Vector2 hitPoint)
    {
    }

    protected virtual void OnPostShootEnd()
    {
    }
}
