/*
 * Runs the first boss fight. The first laser hit plays a show-up animation and then starts a
 * repeating loop: move to a random height, aim a trembling pointer line at the player, rotate the
 * lasers and fire. Later hits cost life points with one second of invulnerability, update the
 * CyferBlat panel, and at half health switch to the second difficulty entry and triple fire. At
 * zero the loop stops, explosions spawn, the boss moves to the middle, waits for its escape
 * animation, broadcasts defeat, unlocks a ship once and reports the level finished. Animation
 * events arrive through BossOneAnimatorHelper.
 */
using System;
using System.Collections;
using UnityEngine;

public class BossOneController : BossController, ILaserInteractable
{
    //Setup
    public BossOneDifficultyParameters[] DifficultyParameters;
    /// <summary>
    /// Index into DifficultyParameters. It is 0 until half health and 1 afterwards, so the array
    /// needs two entries.
    /// </summary>
    int _actualDifficulty = 0;

    [Header("Elements")]
    public BoxCollider2D BossActivationTrigger;
    public GameObject ActivationTriggerToDestroy;
    public BoxCollider2D BossHitCollider;
    public BossOneLaser _laser;

    //Boss private variables
    bool _hasTarget;
    Vector2 _targetPosition;
    /// <summary>
    /// Adds the pointer line's first point to the boss position, so that point acts as an offset
    /// from the boss.
    /// </summary>
    Vector3 _laserStartPosition
    {
        get { return transform.position + _laserPointerRenderer.GetPosition(0); }
    }
    Vector3 _direction;
    float _laserTremblingTimer;
    LineRenderer _laserPointerRenderer;
    public GameObject BossDefeatedExplosionParticle;
    public LevelStatisticsManager levelStatisticsManager;

    //Flags
    int _selectedYPosition;
    float _startingXPosition;
    bool _isHited;
    bool _fightBegan;
    bool _shipUnlocked;
    bool _isInvunerable;
    bool _showupAnimationEnded;
    bool _escapeAnimationEnded;

    /// <summary>
    /// The boss's x is picked up to this distance to the left of its starting x.
    /// </summary>
    public float MovementAreaWidth = 100f;
    //CyferBlat changes variables
    [Header("CyferBlat changes")]
    public int firstHiddenNumbersLifePoints = 10;
    public int hiddenNumbers = 3;

    public void Awake()
    {
        levelStatisticsManager = FindObjectOfType<LevelStatisticsManager>();
        LifePoints = DifficultyLifePoints.Get();
    }

    protected override void OnLevelStart()
    {
        // Over 5 s the level speed eases from 10 down to 4. iTween calls SetBossLevelSpeed by name
        // on each update, so that method must keep its name and float parameter.
        Hashtable hash = new Hashtable();
        hash.Add("from", 10);
        hash.Add("to", 4);
        hash.Add("time", 5);
        hash.Add("easetype", iTween.EaseType.easeOutQuart);
        hash.Add("onupdate", "SetBossLevelSpeed");

        iTween.ValueTo(this.gameObject, hash);
    }
    private void SetBossLevelSpeed(float speed)
    {
        LevelSpeedManager.instance.SetLevelSpeed(speed);
    }
    public override void BeginBossFight()
    {
        // This caches the starting x and the line renderer that ChangePosition and
        // UpdateLaserPointer rely on, so it must run before the fight is activated.
        _startingXPosition = transform.position.x;
        _laserPointerRenderer = GetComponent<LineRenderer>();
        CyferBlat.instance.ShowEquationFrame();
        CyferBlat.instance.SetEquationOnPanel(2);
        Messenger.AddListener(Message.PlayerHitTower, PlayerLostLife);
        LevelSpeedManager.instance.SetLevelSpeed(2f);
    }
    void Update()
    {
        if (_fightBegan)
            UpdateLaserPointer();
    }

    /// <summary>
    /// Waits for the show-up animation event plus 0.3 s. It picks a position before the loop's
    /// first ChangePosition reads it. The hit collider is enabled only now.
    /// </summary>
    IEnumerator WaitForBossFightBegin()
    {
        CyferBlat.instance.HardResetPanel();
        yield return new WaitUntil(() => _showupAnimationEnded);
        yield return new WaitForSeconds(.3f);
        CyferBlat.instance.ShowEquationFrame();
        SelectNewPosition();
        _fightBegan = true;
        BossHitCollider.enabled = true;
        StartCoroutine("BossLoopCoroutine");
    }
    /// <summary>
    /// One cycle: move for PositionChangeTime, lock the target, rotate the lasers over
    /// ShootWaitDelay while the pointer shows, fire, wait for the shot, pick the next height, then
    /// wait PositionChangeDelay. With times 2, 1, 0.3 and 0.5, a cycle lasts 3.8 s. It restarts
    /// itself by name so StopCoroutine("BossLoopCoroutine") can end it. A difficulty change applies
    /// at the next read of _actualDifficulty.
    /// </summary>
    IEnumerator BossLoopCoroutine()
    {
        ChangePosition();
        yield return new WaitForSeconds(DifficultyParameters[_actualDifficulty].PositionChangeTime);
        SetTargetPosition();
        _laser.MoveLasers(DifficultyParameters[_actualDifficulty].ShootWaitDelay);
        yield return new WaitForSeconds(DifficultyParameters[_actualDifficulty].ShootWaitDelay);
        _laserPointerRenderer.enabled = false;
        _laser.Shoot();
        _hasTarget = false;
        yield return new WaitForSeconds(_laser.ShootAnimationTime);
        SelectNewPosition();
        yield return new WaitForSeconds(DifficultyParameters[_actualDifficulty].PositionChangeDelay);

        StartCoroutine("BossLoopCoroutine");
    }

    Vector2 GetPlayerPosition()
    {
        return FindObjectOfType<PlayerController>().transform.position;
    }
    void SetTargetPosition()
    {
        _hasTarget = true;
        // The aim point is 0.55 units above the player. The same point goes to the laser so the
        // pointer, the laser rotation and the shots agree.
        _targetPosition = GetPlayerPosition() + Vector2.up * .55f;
        Vector2 diff = _targetPosition - (Vector2)_laserStartPosition;
        float distance = diff.magnitude;
        _direction = diff / distance;
        _laser.PlayerPosition = _targetPosition;
    }
    void UpdateLaserPointer()
    {
        if (_hasTarget)
        {
            _laserPointerRenderer.enabled = true;
            _laserPointerRenderer.startWidth = .05f;
            _laserPointerRenderer.endWidth = .05f;
            // The ray is 25 units long and tests layer 8 only (mask 256). On a hit the line ends
            // 0.2 past the hit point, otherwise at 25 units.
            var hit = Physics2D.Raycast(_laserStartPosition, _direction, 25f, 1 << Layer.Player);
            bool isPlayerHit = hit.collider != null;
            // The timer wraps into a 2.5 s period. At 0.625 s the sine is at its peak, lifting the
            // line end 0.1 units.
            _laserTremblingTimer = _laserTremblingTimer > 2.5f ? _laserTremblingTimer - 2.5f : _laserTremblingTimer;
            float tremblingForce = Mathf.Sin(Mathf.Lerp(0, 2 * Mathf.PI, _laserTremblingTimer / 2.5f)) * .1f;
            _laserTremblingTimer += Time.deltaTime;
            if (isPlayerHit)
                _laserPointerRenderer.SetPosition(1, _direction * (hit.distance + .2f) + Vector3.up * tremblingForce + _laserPointerRenderer.GetPosition(0));
            else
                _laserPointerRenderer.SetPosition(1, _direction * 25f + Vector3.up * tremblingForce + _laserPointerRenderer.GetPosition(0));
        }
    }

    void SelectNewPosition()
    {
        int newPosition;
        do
        {
            // The integer Range gives 1 to 9. Values within 1 of the current pick are rejected, so
            // from 5 only 1–3 or 7–9 remain. At difficulty 0 the panel shows the number,
            // afterwards an equation.
            newPosition = UnityEngine.Random.Range(1, 10);
        } while (Mathf.Abs(newPosition - _selectedYPosition) < 2);
        _selectedYPosition = newPosition;

        if (_actualDifficulty == 0)
            FindObjectOfType<CyferBlat>().SetNumberOnPanel(newPosition);
        else
            FindObjectOfType<CyferBlat>().SetEquationOnPanel(newPosition);
    }
    void ChangePosition()
    {
        // The pick minus one is used directly as world y, so pick 4 moves to y 3. The move lasts
        // PositionChangeTime, the same time the loop waits.
        int groundIndex = _selectedYPosition - 1;
        float randomXPosition = _startingXPosition - UnityEngine.Random.Range(0f, MovementAreaWidth);
        Vector2 newGoToPosition = new Vector2(randomXPosition, groundIndex);
        iTween.MoveTo(this.gameObject, newGoToPosition, DifficultyParameters[_actualDifficulty].PositionChangeTime);
    }
    /// <summary>
    /// The first hit only activates the fight and removes the activation trigger. Hits during the
    /// one-second invulnerability, or once the boss is defeated, are ignored.
    /// </summary>
    public void Interact(WeaponBase laser)
    {
        //Activate boss
        if (!_fightBegan)
        {
            GetComponentInChildren<Animator>().SetTrigger("Showup");
            BossActivationTrigger.enabled = false;
            StartCoroutine("WaitForBossFightBegin");
            Destroy(ActivationTriggerToDestroy);
            return;
        }

        //Boss got hit
        if (_isInvunerable || LifePoints <= 0)
            return;
        GetComponentInChildren<Animator>().SetTrigger("BossLostLife");
        LifePoints--;
        _isHited = true;
        Messenger.Broadcast(Message.BossGotHit);
        MakeInvunerableAfterHit();
        //Boss every hit actions
        if (LifePoints == firstHiddenNumbersLifePoints)
            SetCyferBlat();
        if (LifePoints < firstHiddenNumbersLifePoints)
            CyferBlat.instance.OnRefreshCyferBlatHiddenNumbers();

        // With 25 starting points the switch happens when life drops to floor(12.5) = 12. With 1
        // point, the switch and the defeat happen on the same hit.
        if (LifePoints == Mathf.FloorToInt(DifficultyLifePoints.Get() / 2f))
            ChangeDifficulty();

        if (LifePoints == 0)
        {
            GetComponentInChildren<Animator>().SetTrigger("BossLostBattle");
            StartCoroutine("OnBossDefeatedCoroutine");
        }
    }

    void MakeInvunerableAfterHit()
    {
        _isInvunerable = true;
        // The one-second window is cleared by Invoke by name, so MakeVunerableAgain must keep its
        // name.
        Invoke("MakeVunerableAgain", 1f);
    }

    void MakeVunerableAgain()
    {
        _isInvunerable = false;
    }

    void PlayerLostLife()
    {
        GetComponentInChildren<Animator>().SetTrigger("PlayerLostLife");
    }

    public void ShowupAnimationEnded()
    {
        _showupAnimationEnded = true;
    }

    public void EscapeAnimationEnded()
    {
        _escapeAnimationEnded = true;
    }

    void SetCyferBlat()
    {
        CyferBlatFormatArea newFormatArea = new CyferBlatFormatArea();
        newFormatArea.HideNumbers = hiddenNumbers;
        newFormatArea.PanelType = CyferBlat.PanelType.Numeric;
        newFormatArea.changeStateOnStart = true;
        Messenger.Broadcast<CyferBlatFormatArea>(Message.PlayerEneteredFormatArea, newFormatArea);
    }
    void ChangeDifficulty()
    {
        _actualDifficulty = 1;
        _laser.ChangeDifficulty();
    }

    /// <summary>
    /// Stops the loop and the pointer, then spawns explosions alongside. If ToKalkuliloPosition of
    /// the current y is not 5, it sets pick 5 and moves over 6 s, overwriting the current entry's
    /// PositionChangeTime, then waits for the escape animation event before broadcasting defeat.
    /// </summary>
    IEnumerator OnBossDefeatedCoroutine()
    {
        CyferBlat.instance.HardResetPanel();

        _hasTarget = false;
        _laserPointerRenderer.enabled = false;

        StopCoroutine("BossLoopCoroutine");
        FindObjectOfType<CyferBlat>().ResetPanel();
        StartCoroutine("BossExplosion");

        Debug.Log(Extensions.ToKalkuliloPosition(transform.position.y));
        if (Extensions.ToKalkuliloPosition(transform.position.y) != 5)
        {
            Debug.Log("dd");
            _selectedYPosition = 5;
            DifficultyParameters[_actualDifficulty].PositionChangeTime = 6f;
            ChangePosition();
            yield return new WaitForSeconds(6f);
        }
        yield return new WaitUntil(() => _escapeAnimationEnded);
        yield return new WaitForSeconds(.2f);
        DestroyBossGameobject();

        // The persistent flag limits the unlock to once. _shipUnlocked records only this run, for
        // BackToMenu.
        if (!Flags.Check(Flag.Boss1ShipUnlocked))
        {
            GameManager.instance.UnlockShipByEvent(6);
            Flags.Set(Flag.Boss1ShipUnlocked, true);
            _shipUnlocked = true;
        }

        levelStatisticsManager.OnBossLevelFinish();
    }

    IEnumerator BossExplosion()
    {
        for (int i = 0; i < 8; i++)
        {
            // Because 1f makes this the float overload, the offset is in -1 to 1. The same value
            // is used for x and y, so all 8 explosions, 0.1 s apart, lie on a diagonal through the
            // boss.
            float randPosition = UnityEngine.Random.Range(-1, 1f);
            Instantiate(BossDefeatedExplosionParticle, transform.position + new Vector3(randPosition, randPosition), UnityEngine.Quaternion.identity);
            yield return new WaitForSeconds(.1f);
        }

    }

    void DestroyBossGameobject()
    {
        Messenger.Broadcast(Message.BossDefeated);
    }
    public void BackToMenu()
    {
        if (_shipUnlocked)
            FindObjectOfType<PausePanel>().LoadMainMenuNewShip();
        else
            FindObjectOfType<PausePanel>().BackToMenu(true);
    }
}
