/*
 * Drives the player ship: it picks the ship model, moves the player between vertical positions
 * with tweens that stop short of obstacles, applies damage, lives and short invulnerability, fires
 * weapons, and holds or triggers power-ups. Most input arrives as Messenger events registered in
 * OnPrepareLevel and MovementPrepareLevel. Results go back out as broadcasts such as position
 * changes, hits and power-up use. Awake must run before Start, because Start reads the ship chosen
 * there. The flags _canMove, _isInvunerable and canShoot are set and cleared by paired methods,
 * often through Invoke timers or coroutines started by name so they can be delayed or stopped.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerController : LevelComponent
{
    #region components
    
    /// <summary>
    /// Single live instance; Awake keeps the first one and destroys later copies.
    /// </summary>
    public static PlayerController instance = null;

	[SerializeField]
	public int LifeCount = 3;
    /// <summary>
    /// Single held power-up slot: a new pickup replaces any unused one, and UseCurrentPowerUp
    /// resets it to none after use.
    /// </summary>
    private Enums.PowerUpType currentPowerUp;
	private int _actualLifeCount;
	/// <summary>
	/// Set after a hit and during portal or tap teleport; while true, obstacle hits cost no life.
	/// </summary>
	private bool _isInvunerable;
    [HideInInspector]
    public GameObject ImpactExplostion;
    public GameObject RenderChild;

	[Header("Particles")]
	public ParticlePoolObject RubParticle;
	public ParticlePoolObject TeleportDisappearParticle;
	public ParticlePoolObject TeleportShowUpParticle;
	/// <summary>
	/// Seconds after a hit before damage counts again; the blink effect covers only the first
	/// second of this.
	/// </summary>
	public float InvunerableTime = 2;
	public float DeadSlowMotionTime = 2;
	public float DeadSlowMotionRatio = 2;
	
	public ParticleSystem impactParticle1;
	public ParticleSystem impactParticle2;
	public ParticleSystem lifeCollectParticle;

	[Header("Ships")]
	public List<PlayerShip> allShips;
	[HideInInspector]
	public PlayerShip CurrentShip;

	[Header("PowerUps")]
	public GameObject CoinMagnet;
	public float CoinMagnetTime = 5;
	[Space (8)]
	public GameObject SuperCoinMagnet;
	public float SuperCoinMagnetTime = 15;
	[Space (8)]
	public GameObject shieldObject;
	[HideInInspector]
	public bool shieldIsOn;
	[Space (8)]
	public GameObject superShieldObject;
	[HideInInspector]
	public bool superShieldIsOn;
	[Space (8)]
	public GameObject AntiProjectile;
	[Space (8)]
	public float SpeedUpPowerupDelay = 3;
	public float SpeedUpPowerupSpeed = 4;
	public float SpeedUpPowerupTime = 6;
	[Space (8)]
	public float SlowMotionTime = 5;
	public float SlowMotionRatio = 0.2f;
	[Space (8)]
	public float SuperSlowMotionTime = 5;
	public float SuperSlowMotionRatio = 0.2f;
	[Space (8)]
	public float SpeedDownPowerupSpeed = -4;
	public float SpeedDownPowerupTime = 6;
    public float shieldTime = 5;
    public float AntiProjectileTime = 5;

    [Header("Weapon System")]
    [SerializeField]
    private WeaponBase LaserWeaponPrefab = null;
    [SerializeField]
    private WeaponBase ProjectileWeaponPrefab = null;

    [HideInInspector]
    public Weapon currentWeapon;
    /// <summary>
    /// Weapon restored when special ammo runs out; its weaponType decides which weapon component
    /// fires.
    /// </summary>
    public Weapon standardWeapon;
    [HideInInspector]
    public int currentAmmo;
    public int numberOfAmmoInSpecialWeapon = 5;

    private bool isCurrentWeaponSpecial;
    private bool gamePaused;
    private bool canShoot = true;
    [Tooltip("Kolejność jest ważna! magnetGun, antyTurretGun")]
    public List<Weapon> allSpecialWeapon;

    #endregion
    
    #region public methods
    
    public bool IsInvunerable
	{
		get { return _isInvunerable; }
	}
    
	public bool AntiProjectileIsOn
	{
		// Counts as on while its object is active in the hierarchy, so a disabled parent also
		// turns it off.
		get { return AntiProjectile.activeInHierarchy; }
	}

    /// <summary>
    /// Converts y to a 1-based position by truncation: y = 4.7 gives 4, then position 5.
    /// </summary>
    public int GetPlayerPosition()
    {
        //+1 to equal Kalkulator position
        return (int)transform.position.y +1;
    }

    private void Awake() 
    {
		if (instance == null) 
		{
			instance = this;
		} 
		else if(instance != this)
		{
			// A duplicate destroys itself and returns before touching ships, so the existing
			// instance keeps its selection.
			Destroy(gameObject);
			return;
		}

        // All ship models start hidden so that only the chosen one is shown.
        for (int i = 0; i < allShips.Count; i++) {
            allShips[i].gameObject.SetActive (false);
        }

        // Without a GameManager the first ship in the list is used.
        if (GameManager.instance != null) {
            CurrentShip = allShips [GameManager.instance.currentUserProgress.selectedShipId];
        } else 
        {
            CurrentShip = allShips [0];
        }
        CurrentShip.gameObject.SetActive (true);
    }
    
    private void Update()
    {
        // Fire input is polled every frame; the V key uses the held power-up, alongside the public
        // UseCurrentPowerUp call.
        WeaponInputUpdate();

        if (Input.GetKeyDown (KeyCode.V) == true)
            UseCurrentPowerUp ();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // For damaging tags the extended hit info goes out first, then damage is applied; the
        // order matters because PlayerHitObstacle may lower lives and set invulnerability, both of
        // which the info check reads. The info is sent even when a shield absorbs the hit.
        if (other.gameObject.tag == Tag.TowerRock || other.gameObject.tag == Tag.NumberCube || other.gameObject.tag == Tag.TurretProjectile || other.gameObject.tag == Tag.BossLaser || other.gameObject.tag == Tag.Obstacle || other.gameObject.tag == Tag.Adversity) 
        {
            PlayerHitObstacleInfo(other);
            PlayerHitObstacle (other.gameObject.tag);
        }
        else 
        {  
            if (other.gameObject.tag == Tag.TowerPassedTrigger)
            {
                Messenger.Broadcast(Message.PlayerPassedTower);
            }
            else if (other.gameObject.tag == Tag.LevelEndPrefab)
            {
                LevelEnd endComponent = other.gameObject.GetComponent<LevelEnd>();
                // A missing LevelEnd or a zero delay finishes at once; otherwise the finish runs
                // delayTime seconds later through Invoke.
                if (endComponent == null || endComponent.delayTime == 0)
                {
                    BroadcastFinishLevel();
                }
                else
                {
                    Invoke("BroadcastFinishLevel", endComponent.delayTime);
                }
            }
        }  
    }

    public int GetNumberOfLifes()
    {
        return _actualLifeCount;
    }
    #endregion
    
    #region implementation

	private void BroadcastFinishLevel()
    {
        LevelManager.instance.Finish();
    }

	private void PlayerHitObstacle(string tag)
	{
        // Protection is checked in order: anti-projectile stops only turret projectiles, then the
        // shield, then the super shield; each one absorbs the whole hit.
        if (tag == Tag.TurretProjectile && AntiProjectile.activeInHierarchy) 
        {
            return;
        }
        if (shieldIsOn) 
        {
            // The loss is applied 0.1 s later; until then shieldIsOn stays true, so further hits
            // in that window are absorbed as well.
            Invoke ("ShieldLost", 0.1f);
            return;
        }
        if (superShieldIsOn) 
        {
            Invoke ("SuperShieldLost", 0.1f);
            return;
        }

        if (!_isInvunerable && _actualLifeCount > 0) 
        {
            Messenger.Broadcast(Message.PlayerHitTower);
            FxSoundManager.instance.PlayerHitObstacle(tag);

            Instantiate (ImpactExplostion);
            impactParticle1.Play();
            impactParticle2.Play();

            // With 3 lives, three unprotected hits bring the count to 0, which broadcasts
            // PlayerLostAllLifes and stops shooting.
            _actualLifeCount--;

            if (_actualLifeCount <= 0)
            {
                Messenger.Broadcast(Message.PlayerLostAllLifes);
                DisableLaser();
            }
            
            // Invulnerability follows every life lost, including the last, and every such hit also
            // triggers the dead slow motion.
            MakeInvunerableAfterHit();

            FindObjectOfType<LevelTimeManager>().SlowMotionInTime(DeadSlowMotionTime, DeadSlowMotionRatio);
        }
	}

    private void PlayerHitObstacleInfo(Collider2D other)
    {
        if (!_isInvunerable && _actualLifeCount > 0) 
        {
            Messenger.Broadcast(Message.PlayerHitTowerExtended, other);
        }
    }

	private void MakeInvunerableAfterHit()
	{
		_isInvunerable = true;
		Invoke("MakeVunerableAgain", InvunerableTime);
		StartCoroutine ("BlinkAfterHit");
    }

	/// <summary>
	/// Turns RenderChild off, then on, every 0.05 s; each loop adds 0.1 s, so ten loops fill the
	/// one-second window and the model ends visible.
	/// </summary>
	private IEnumerator BlinkAfterHit()
	{
		const float blinkTime = 1;
		const float blinkRate = .05f;
		float timer = 0;
		while (timer < blinkTime)
		{
			yield return new WaitForSeconds(blinkRate);
			timer += blinkRate;
			RenderChild.SetActive(false);
			
			yield return new WaitForSeconds(blinkRate);
			timer += blinkRate;
			RenderChild.SetActive(true);
		}
	}

    private void MakeVunerableAgain()
	{
		_isInvunerable = false;
	}

	private void InstatitiateRubParticleBelow()
	{
		// The below spot is a quarter unit under the player's origin; the above spot is one unit
		// over it, at the top of the one-unit player cell.
		GetParticleFromPool (RubParticle, transform.position + .25f * Vector3.down, LevelAssetsManager.instance.LevelPrefab.transform);
	}
	private void InstatitiateRubParticleAbove()
	{
		GetParticleFromPool (RubParticle, transform.position + 1f * Vector3.up, LevelAssetsManager.instance.LevelPrefab.transform);
	}

	/// <summary>
	/// Pooled particles are parented under the level prefab; when the pool returns nothing, the
	/// method only logs and no particle appears.
	/// </summary>
	private void GetParticleFromPool(ParticlePoolObject particle, Vector3 pos, Transform parent)
	{
		ParticlePoolObject particleObj = particle.GetPooledInstance<ParticlePoolObject>();
		if (particleObj != null) 
		{
			particleObj.SetParameters (pos, parent);
		} 
		else 
		{
			Debug.Log ("Problem z pobranie particla z pool");
		}
	}

	/// <summary>
	/// Stops any running movement tween and shifts by movePositionBy positions, clamped to 1..9:
	/// from y = 6.4 (rounded, position 7) a boost of +3 gives 10, clamped to 9.
	/// </summary>
	private void AffectByVerticalSpeedUp(int movePositionBy)
	{
		iTween.StopByName(gameObject, _movementTweenName);
		// Cleared so that MoveToPosition does not refuse the new move.
		_isMoving = false;
		int currentPosition = Mathf.RoundToInt(transform.position.y) + 1;
		int newPosition = currentPosition + movePositionBy;
		if (newPosition > 9)
		{
			newPosition = 9;
		}
		else if (newPosition < 1)
		{
			newPosition = 1;
		}

		MoveToPosition(newPosition, 0.25f);
		// Reports the clamped target rather than the requested one, so listeners see where the
		// player is actually going.
		Messenger.Broadcast(Message.PlayerPositionChangedByOtherSource, newPosition);
	}
    
    private void OnPortalEnter(Portal exit)
    {
		// Invulnerability and the disabled collider keep the portal trip free of hits, and
		// RenderChild is hidden for the trip.
		_isInvunerable = true;
        GetComponent<BoxCollider2D>().enabled = false;
        int position = (int)exit.transform.position.y + 1;
		RenderChild.SetActive(false);
		// _canMove is cleared only after this call, because MoveToPosition does nothing while
		// _canMove is false.
		MoveToPosition(position, 0.1f);
		_canMove = false;
		StartCoroutine("WaitForPortalExit", exit);
		// The coin magnet and the power-up usage display are reset for the trip.
		DisableCoinMagnet();
        PowerupControlls.instance.SetUsageControllToZero();
        Messenger.Broadcast(Message.PlayerPositionChangedByOtherSource, position);
    }

    private IEnumerator WaitForPortalExit(Portal exit)
    {
		// Polls once per frame until the exit's x is no greater than the player's x.
		while(exit.transform.position.x > transform.position.x)
		{
			yield return null;
		}
		OnPortalExit();
    }

    /// <summary>
    /// Undoes each change made by OnPortalEnter; shooting comes back through the PlayerExitPortal
    /// broadcast, which is wired to EnableLaser in Start.
    /// </summary>
    private void OnPortalExit()
    {
        Messenger.Broadcast(Message.PlayerExitPortal);

		_isInvunerable = false;
        GetComponent<BoxCollider2D>().enabled = true;
		_canMove = true;
        RenderChild.SetActive(true);
    }

    private void OnGotPowerUp(Enums.PowerUpType powerUpType, Vector3 position)
    {
        FxSoundManager.instance.PickUpBonus();

        switch (powerUpType) 
        {
            case Enums.PowerUpType.life:
            // Lives stay capped at LifeCount; the pickup effect plays even when no life is added.
            if (_actualLifeCount < LifeCount) 
                _actualLifeCount++;
            lifeCollectParticle.Play ();
            break;

        case Enums.PowerUpType.antyTurretGun:
            // Most pickups only fill the held slot; speedUp and rocket take effect at once.
            currentPowerUp = Enums.PowerUpType.antyTurretGun;
            break;

        case Enums.PowerUpType.magnetGun:
            currentPowerUp = Enums.PowerUpType.magnetGun;
            break;

        case Enums.PowerUpType.coinMagnet:
                currentPowerUp = Enums.PowerUpType.coinMagnet;
            break;

        case Enums.PowerUpType.speedUp:
                UseSpeedUp ();
            break;

        case Enums.PowerUpType.speedDown:
                currentPowerUp = Enums.PowerUpType.speedDown; 
            break;

        case Enums.PowerUpType.slowMo:
                currentPowerUp = Enums.PowerUpType.slowMo; 
            break;

        case Enums.PowerUpType.shield:
                currentPowerUp = Enums.PowerUpType.shield; 
            break;

        case Enums.PowerUpType.antyProjectile:
                currentPowerUp = Enums.PowerUpType.antyProjectile; 
            break;

        case Enums.PowerUpType.rocket:
                // Shows the rocket warning icon and spawns the rocket half a unit ahead of the
                // player at its rounded y, under the level prefab.
                CyferBlat.instance.SetWarningImageOnPanel (LevelAssetsManager.instance.rocketPowerupWarningIcon, 1);
                Instantiate (LevelAssetsManager.instance.rocketPowerUpPrefab, new Vector3(transform.position.x + 0.5f, Mathf.Round (transform.position.y)), Quaternion.identity, LevelAssetsManager.instance.LevelPrefab.transform);
            break;

        case Enums.PowerUpType.shield_x2:
                currentPowerUp = Enums.PowerUpType.shield_x2;
            break;

        case Enums.PowerUpType.coinMagnet_x2:
                currentPowerUp = Enums.PowerUpType.coinMagnet_x2;
            break;

        case Enums.PowerUpType.slowMo_x2:
                currentPowerUp = Enums.PowerUpType.slowMo_x2;
            break;
        }
    }

    /// <summary>
    /// Returns when the slot is empty; otherwise it applies the held power-up, broadcasts which one
    /// was used and then empties the slot.
    /// </summary>
    public void UseCurrentPowerUp()
    {
        if (currentPowerUp == Enums.PowerUpType.none) {
            return;
        }
        FxSoundManager.instance.UseBonus();
        switch (currentPowerUp) {
        case Enums.PowerUpType.antyTurretGun: 
            // Weapon power-ups only arm a special weapon with fresh ammo; the shots themselves go
            // through ShootLaser.
            SetWeapon(Enums.PowerUpType.antyTurretGun); 
            break;
        case Enums.PowerUpType.magnetGun:
            SetWeapon(Enums.PowerUpType.magnetGun); 
                break;
            case Enums.PowerUpType.coinMagnet: 
                UseCoinMagnet (); 
                break;
            case Enums.PowerUpType.speedDown: 
            Messenger.Broadcast(Message.PlayerAffectedByHorizontalSpeedBonus, SpeedDownPowerupSpeed, SpeedDownPowerupTime);
                PowerupControlls.instance.SetUsageInTime (Enums.PowerUpType.speedDown, SpeedDownPowerupTime);
                break;
            case Enums.PowerUpType.slowMo: 
            FindObjectOfType<LevelTimeManager>().SlowMotionInTime(SlowMotionTime, SlowMotionRatio);
                // The usage display runs 1.5 s shorter than the slow motion itself: with
                // SlowMotionTime 5 it lasts 3.5 s.
                PowerupControlls.instance.SetUsageInTime (Enums.PowerUpType.slowMo, SlowMotionTime - 1.5f);
                break;
            case Enums.PowerUpType.shield: 
                // Started by name so that ShieldLost can stop it with StopCoroutine.
                StartCoroutine ("UseShield"); 
                break;
            case Enums.PowerUpType.antyProjectile: 
                UseAntiProjectile (); 
                break;
            case Enums.PowerUpType.shield_x2: 
                UseSuperShield ();
                break;
            case Enums.PowerUpType.coinMagnet_x2:
                UseSuperCoinMagnet ();
                break;
            case Enums.PowerUpType.slowMo_x2: 
            FindObjectOfType<LevelTimeManager>().SlowMotionInTime(SuperSlowMotionTime, SuperSlowMotionRatio);
                PowerupControlls.instance.SetUsageInTime (Enums.PowerUpType.slowMo_x2, SuperSlowMotionTime - 1.5f);
                break;
        }
        Messenger.Broadcast<Enums.PowerUpType> (Message.PlayerUsedPowerUp, currentPowerUp);
        currentPowerUp = Enums.PowerUpType.none;
    }

    /// <summary>
    /// Hides the shield objects and turns off both magnets and the anti-projectile; the held slot
    /// is left as it is.
    /// </summary>
    public void DisableCurrentPowerUp()
    {
        DisableCoinMagnet ();
        shieldObject.SetActive (false);
        DisableAntiProjectile ();
        superShieldObject.SetActive (false);
        DisableSuperCoinMagnet ();
    }

    private void UseSpeedUp()
    {
        Debug.Log ("SpeedUp");
        // The boost starts only after SpeedUpPowerupDelay, with a warning icon shown in the
        // meantime; StartSpeedUp resets the panel when it begins.
        CyferBlat.instance.SetWarningImageOnPanel (LevelAssetsManager.instance.speedUpPowerupWarningIcon, SpeedUpPowerupDelay);
        Invoke ("StartSpeedUp", SpeedUpPowerupDelay);
    }

    private void StartSpeedUp()
    {
        Messenger.Broadcast(Message.PlayerAffectedByHorizontalSpeedBonus, SpeedUpPowerupSpeed, SpeedUpPowerupTime);
        CyferBlat.instance.ResetPanel ();
    }

    /// <summary>
    /// Timed shield; if ShieldLost stops this coroutine first, the part after the wait never runs
    /// and ShieldLost does the cleanup instead.
    /// </summary>
    private IEnumerator UseShield()
    {
        shieldObject.SetActive (true);
        shieldIsOn = true;
        PowerupControlls.instance.SetUsageInTime (Enums.PowerUpType.shield, shieldTime);
        yield return new WaitForSeconds (shieldTime);
        shieldIsOn = false;
        shieldObject.SetActive (false);
        PowerupControlls.instance.SetUsage (Enums.PowerUpType.shield, 0, true);
    }
    private void ShieldLost()
    {
        StopCoroutine ("UseShield");
        shieldIsOn = false;
        shieldObject.SetActive (false);
        MakeInvunerableAfterHit();
        PowerupControlls.instance.SetUsage (Enums.PowerUpType.shield, 0, true);
    }

    /// <summary>
    /// No timer: the super shield stays on until a hit calls SuperShieldLost.
    /// </summary>
    private void UseSuperShield()
    {
        superShieldObject.SetActive (true);
        superShieldIsOn = true;
    }

    private void SuperShieldLost()
    {
        superShieldIsOn = false;
        superShieldObject.SetActive (false);
        MakeInvunerableAfterHit();
    }

    private void UseCoinMagnet()
    {
        CoinMagnet.SetActive (true);
        // The pending Invoke turns the magnet off, unless DisableCurrentPowerUp or a portal entry
        // does it sooner.
        Invoke ("DisableCoinMagnet", CoinMagnetTime);
        PowerupControlls.instance.SetUsageInTime (Enums.PowerUpType.coinMagnet, CoinMagnetTime);
    }

    private void DisableCoinMagnet()
    {
        CoinMagnet.SetActive (false);
    }

    private void UseSuperCoinMagnet()
    {
        SuperCoinMagnet.SetActive (true);
        Invoke ("DisableSuperCoinMagnet", SuperCoinMagnetTime);
        PowerupControlls.instance.SetUsageInTime (Enums.PowerUpType.coinMagnet_x2, SuperCoinMagnetTime);
    }
    private void DisableSuperCoinMagnet()
    {
        SuperCoinMagnet.SetActive (false);
    }

    private void UseAntiProjectile()
    {
        AntiProjectile.SetActive (true);
        Invoke ("DisableAntiProjectile", AntiProjectileTime);
        PowerupControlls.instance.SetUsageInTime (Enums.PowerUpType.antyProjectile, AntiProjectileTime);
    }
    private void DisableAntiProjectile()
    {
        AntiProjectile.SetActive (false);
    }

	/// <summary>
	/// Registers the vertical boost, portal and power-up handlers, keeps the player still until
	/// OnLevelStart, and refills lives.
	/// </summary>
	protected override void OnPrepareLevel()
	{
		Messenger.AddListener<int>(Message.PlayerAffectedByVerticalSpeedBoost, AffectByVerticalSpeedUp);
        Messenger.AddListener<Portal>(Message.PlayerEnteredPortal, OnPortalEnter);
        Messenger.AddListener<Enums.PowerUpType, Vector3>(Message.PlayerGotPowerUp, OnGotPowerUp);

		_canMove = false;
		_actualLifeCount = LifeCount;
		// Scales the speed-dependent values in place, so every call scales them again.
		SetSpeedDependendProperties();
		MovementPrepareLevel();
	}

	private void SetSpeedDependendProperties()
	{
		// Durations shrink and speeds grow by SpeedMultiplier: with 2, CoinMagnetTime 5 becomes
		// 2.5 and SpeedUpPowerupSpeed 4 becomes 8. SuperCoinMagnetTime, SuperSlowMotionTime and
		// InvunerableTime are not scaled here.
		CoinMagnetTime /= LevelSpeedManager.instance.SpeedMultiplier;
		SpeedUpPowerupDelay /= LevelSpeedManager.instance.SpeedMultiplier;
		SpeedUpPowerupSpeed *= LevelSpeedManager.instance.SpeedMultiplier;
		SpeedUpPowerupTime /= LevelSpeedManager.instance.SpeedMultiplier;
		SlowMotionTime /= LevelSpeedManager.instance.SpeedMultiplier;
		SpeedDownPowerupSpeed *= LevelSpeedManager.instance.SpeedMultiplier;
		SpeedDownPowerupTime /= LevelSpeedManager.instance.SpeedMultiplier;
        shieldTime /= LevelSpeedManager.instance.SpeedMultiplier;
        AntiProjectileTime /= LevelSpeedManager.instance.SpeedMultiplier;
	}

	protected override void OnLevelStart()
	{
		_canMove = true;
	}

	protected override void OnLevelFinish()
	{
		_canMove = false;
        DisableCurrentPowerUp ();
	}

	protected override void OnPauseToggle(bool paused)
	{
		// Pause stops movement and, through gamePaused, shooting; canShoot is left unchanged.
		_canMove = !paused;
        LaserOnPauseToggle(paused);
    }

    void Start()
    {
        // Relies on Awake having chosen CurrentShip, because the laser weapon comes from that
        // ship.
        SetStandardWeapon ();
        // This overload takes a Portal to match the PlayerEnteredPortal signature; the argument is
        // ignored.
        Messenger.AddListener<Portal>(Message.PlayerEnteredPortal, DisableLaser);
        Messenger.AddListener(Message.PlayerExitPortal, EnableLaser);
    }

    private void SetWeapon(Enums.PowerUpType newWeapon)
    {
        // Each special weapon starts with numberOfAmmoInSpecialWeapon shots; ammo is refilled even
        // when a special weapon is already armed.
        currentAmmo = numberOfAmmoInSpecialWeapon;
        isCurrentWeaponSpecial = true;
        if (newWeapon == Enums.PowerUpType.magnetGun)
        {
            currentWeapon = allSpecialWeapon[0];
        }
        else if (newWeapon == Enums.PowerUpType.antyTurretGun)
        {
            currentWeapon = allSpecialWeapon[1];
        }
    } 

    private void SetStandardWeapon()
    {
        // The laser component is replaced with the current ship's weapon, so each ship fires its
        // own laser.
        LaserWeaponPrefab = CurrentShip.Weapon;
        currentWeapon = standardWeapon;
        isCurrentWeaponSpecial = false;
    }

    private void WeaponInputUpdate()
    {
        if (PlayerInput.Laser) {
            ShootLaser ();
        }
    }

    public void ShootLaser()
    {
        // Pause and the disabled laser are tracked separately, so unpausing does not turn a
        // disabled laser back on.
        if (!gamePaused && canShoot)
        {
            ShootCurrentWeapon ();
        }
    }

    void ShootCurrentWeapon()
    {
        Enums.CanShoot result;
        // The weapon type chooses which component fires; the result tells whether a shot actually
        // left.
        if (currentWeapon.weaponType == Enums.WeaponType.Laser) {
            result = LaserWeaponPrefab.OnShoot ();
        } else {
            result = ProjectileWeaponPrefab.OnShoot();
        }

        if (result == Enums.CanShoot.yes)
        {
            Messenger.Broadcast(Message.PlayerUsedWeapon);
            if (isCurrentWeaponSpecial)
            {
                // With 5 ammo, the fifth successful shot brings the count to 0 and restores the
                // standard weapon; refused shots cost nothing.
                currentAmmo--;
                if (currentAmmo <= 0)
                {
                    SetStandardWeapon();
                }
            }
        }
    }

    private void DisableLaser(Portal unused)
    {
        canShoot = false;
    }

    public void DisableLaser()
    {
        canShoot = false;
    }

    public void EnableLaser()
    {
        canShoot = true;
    }

    private void LaserOnPauseToggle(bool paused)
    {
        gamePaused = paused;
    }

	#region tap and drag movement

    [Header("--- Vertical Movement ---")]
	public Enums.PlayerMovementType MovementType;

	private bool _canMove;
	private bool _isMoving;
	private const string _movementTweenName = "playerMovementTween";

	[Header("Standard Movement")]
	public iTween.EaseType EaseType = iTween.EaseType.easeInOutCirc;
    [SerializeField]
	private float PositionChangeTime = 1;

	[Header("Discrete Movement")]
	public float DampingRate = .05f;

	[Header("Tap Movement")]
	public float TeleportationTime = .3f;

	private void MovementPrepareLevel()
	{
		Messenger.AddListener<int>(Message.PlayerPositionSelected, MoveToPositionByHandle);
		Messenger.AddListener<float>(Message.PlayerDiscretePositionSelected, MoveToDiscretePositionByHandle);
		Messenger.AddListener<int>(Message.PlayerPositionSelectedByTap, MoveToPositionByTap);
		Messenger.AddListener<Enums.PlayerMovementType>(Message.PlayerMovementTypeChanged, ChangeMovementType);
	}

	/// <summary>
	/// Maps a 0..1 handle value onto y 0..8: 0.5 targets y 4, which is position 5. SmoothDamp
	/// starts from zero velocity on each call, so each call covers only part of the distance,
	/// shaped by DampingRate.
	/// </summary>
	private void MoveToDiscretePosition(float position)
	{
		float newPos = position * 8;

		float velocity = 0;
		float currentY = Mathf.SmoothDamp(transform.position.y, newPos, ref velocity, DampingRate);
		// PlayerMoved is broadcast only when y actually changes.
		if (currentY != transform.position.y)
		{
			OnPlayerMoved();
		}
		transform.position = new Vector3(transform.position.x, currentY, transform.position.z);
	}

    /// <summary>
    /// Requests are ignored while _canMove is false or a move is running. The target y is position
    /// - 1, and the path is checked for obstacles first so the tween stops short of them.
    /// </summary>
    private void MoveToPosition(int position, float? overridePositionChangeTime = null)
    {
        float timeToMove = overridePositionChangeTime ?? PositionChangeTime;
        if (_canMove && !_isMoving)
        {
            // Measured from the player's centre, half a unit above its origin.
            float playerPositionY = transform.position.y + 0.5f;
            float targetPosition = position - 1;

            // When the player is inside an obstacle, it walks one cell at a time toward the
            // target, remembers the last free cell, and stops at the first blocked cell after a
            // free one. From y 5 toward position 3 it checks centres 4.5, 3.5 and 2.5.
            bool insideObstacle = PointInObstacle(transform.position + 0.5f * Vector3.up);
            //if player is inside an obstacle, move it exactly to the closes empty space
            if (insideObstacle)
            {
                Vector3? closestEmptyPlace = null;
                if (playerPositionY > targetPosition)
                {
                    for (int i = 1; playerPositionY - i >= (int)targetPosition; i++)
                    {
                        Vector3 spot = transform.position + 0.5f * Vector3.up + i * Vector3.down;
                        bool obstacle = PointInObstacle(spot);
                        if (closestEmptyPlace != null && obstacle)
                            break;

                        if (!obstacle)
                            closestEmptyPlace = spot;
                    }

                    // If no free cell was found, the requested position is kept.
                    if (closestEmptyPlace != null)
                    {
                        position = Extensions.ToKalkuliloPosition(closestEmptyPlace.Value);

                        Messenger.Broadcast(Message.PlayerPositionChangedByOtherSource, position);
                        if (Mathf.RoundToInt(targetPosition) < position)
                        {
                            Invoke("InstatitiateRubParticleBelow", timeToMove);
                            Messenger.Broadcast(Message.PlayerHitUpOrDown, timeToMove);
                        }
                    }
                }
                else
                {
                    for (int i = 1; playerPositionY + i <= (int)targetPosition; i++)
                    {
                        Vector3 spot = transform.position + 0.5f * Vector3.up + i * Vector3.up;
                        bool obstacle = PointInObstacle(spot);
                        if (closestEmptyPlace != null && obstacle)
                            break;

                        if (!obstacle)
                            closestEmptyPlace = spot;
                    }

                    if (closestEmptyPlace != null)
                    {
                        position = Extensions.ToKalkuliloPosition(closestEmptyPlace.Value);

                        Messenger.Broadcast(Message.PlayerPositionChangedByOtherSource, position);
                        if (Mathf.RoundToInt(targetPosition) > position)
                        {
                            Invoke("InstatitiateRubParticleAbove", timeToMove);
                            Messenger.Broadcast(Message.PlayerHitUpOrDown, timeToMove);
                        }
                    }
                }
            }
            else
            {
                //chceck if there is any obstacle in the way
                if (playerPositionY > targetPosition)
                {
                    // Two rays, at x + 1 and x - 0.25, span the ship; their length reaches the
                    // centre of the target cell: from centre 5.5 to target y 2 they run 3 units,
                    // down to 2.5.
                    RaycastHit2D hitBack = Physics2D.Raycast(new Vector2(transform.position.x + 1, playerPositionY), Vector2.down, playerPositionY - targetPosition - 0.5f, 1 << LayerMask.NameToLayer("Level"));
                    RaycastHit2D hitFront = Physics2D.Raycast(new Vector2(transform.position.x - 0.25f, playerPositionY), Vector2.down, playerPositionY - targetPosition - 0.5f, 1 << LayerMask.NameToLayer("Level"));

                    if (hitBack.collider != null || hitFront.collider != null)
                    {
                        Vector2 hitPosition;
                        // Going down, the higher hit is the nearer one; the player stops in the
                        // cell just above it, at hit y + 0.5 converted to a position.
                        if (hitBack.point.y > hitFront.point.y)
                        {
                            hitPosition = hitBack.point;
                        }
                        else
                        {
                            hitPosition = hitFront.point;
                        }

                        position = Extensions.ToKalkuliloPosition(hitPosition.y + 0.5f);
                        Invoke("InstatitiateRubParticleBelow", timeToMove);
                        Messenger.Broadcast(Message.PlayerPositionChangedByOtherSource, position);
                        Messenger.Broadcast(Message.PlayerHitUpOrDown, timeToMove);
                    }
                }
                else
                {
                    RaycastHit2D hitBack = Physics2D.Raycast(new Vector2(transform.position.x + 1, playerPositionY), Vector2.up, targetPosition - playerPositionY, 1 << LayerMask.NameToLayer("Level"));
                    RaycastHit2D hitFront = Physics2D.Raycast(new Vector2(transform.position.x - 0.25f, playerPositionY), Vector2.up, targetPosition - playerPositionY, 1 << LayerMask.NameToLayer("Level"));

                    if (hitBack.collider != null || hitFront.collider != null)
                    {
                        Vector2 hitPosition;
                        // Going up, the nearer hit is the lower one; when only one ray hits, that
                        // ray is used. The player stops in the cell just below the hit.
                        if (hitBack.collider != null && hitFront.collider != null)
                        {
                            if (hitBack.point.y < hitFront.point.y)
                            {
                                hitPosition = hitBack.point;
                            }
                            else
                            {
                                hitPosition = hitFront.point;
                            }
                        }
                        else if (hitBack.collider != null)
                        {
                            hitPosition = hitBack.point;
                        }
                        else
                        {
                            hitPosition = hitFront.point;
                        }

                        position = Extensions.ToKalkuliloPosition(hitPosition.y - 0.5f);
                        Invoke("InstatitiateRubParticleAbove", timeToMove);
                        Messenger.Broadcast(Message.PlayerPositionChangedByOtherSource, position);
                        Messenger.Broadcast(Message.PlayerHitUpOrDown, timeToMove);
                    }
                }
            }

            // The tween is named so AffectByVerticalSpeedUp can stop it; OnPlayerMoved runs on
            // every update and again on completion.
            Hashtable tweenSettings = new Hashtable();
            tweenSettings.Add("name", _movementTweenName);
            tweenSettings.Add("y", position - 1);
            tweenSettings.Add("time", timeToMove);
            tweenSettings.Add("easetype", EaseType);
            tweenSettings.Add("onupdate", "OnPlayerMoved");
            tweenSettings.Add("oncomplete", "OnPlayerMoved");

            iTween.MoveTo(gameObject, tweenSettings);
        }
    }

    private bool PointInObstacle(Vector3 point)
    {
        // Checks only the Obstacle layer, while the movement rays use the Level layer.
        Collider2D[] collisions = Physics2D.OverlapPointAll(point, 1 << Layer.Obstacle);
        return collisions.Any();
    }

    private void OnPlayerMoved()
	{
        // No PlayerMoved broadcast while Time.timeScale is zero.
        if (Time.timeScale > 0) {
            Messenger.Broadcast(Message.PlayerMoved);
        }
	}
	
	private void MoveToPositionByHandle(int position)
	{
		MoveToPosition(position);
	}

	private void MoveToDiscretePositionByHandle(float position)
	{
		MoveToDiscretePosition(position);
	}

	private void MoveToPositionByTap(int position)
	{
		// Spawns the disappear particle at the player's centre, half a unit up and half a unit
		// right of its origin.
		Vector3 spawningPosition = transform.position + .5f * Vector3.up + .5f * Vector3.right;
		GetParticleFromPool(TeleportDisappearParticle, spawningPosition, LevelAssetsManager.instance.LevelPrefab.transform);
		_isInvunerable = true;
		RenderChild.SetActive(false);
		// The 0.05 s move starts before _canMove is cleared, which MoveToPosition needs; the
		// player then stays hidden, invulnerable and locked until TeleportationTime has passed.
		MoveToPosition(position, 0.05f);
		_canMove = false;
		Invoke("MoveToPositionByTapEnd", TeleportationTime);
	}

	private void MoveToPositionByTapEnd()
	{
		_isInvunerable = false;
		_canMove = true;
		RenderChild.SetActive(true);
		Vector3 spawningPosition = transform.position + .5f * Vector3.up + .5f * Vector3.right;
		GetParticleFromPool(TeleportShowUpParticle, spawningPosition, LevelAssetsManager.instance.LevelPrefab.transform);
	}

	private void ChangeMovementType(Enums.PlayerMovementType movementType)
	{
		MovementType = movementType;
	}
    
    #endregion
    #endregion
}
