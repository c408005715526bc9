/*
 * Runs the second boss fight: the ship shows up, then a coroutine loop aims a cannon mapped to a
 * random lane, warns of that lane and fires a rocket, while the boss moves between lanes shown on
 * a numeric panel. Laser hits through Interact take a life point and pick a new lane. At
 * two-thirds and one-third of starting life they raise the difficulty index, and the first of
 * these steps also starts minion spawning. BeginBossFight builds the cannon map and flags that
 * ShowUpAnimationEnded and the rocket loop then use. At zero life it stops the loops, slows and
 * restores time, and reports the level finished once the escape animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;
using UnityEngine;

public class BossTwoController2 : BossController, ILaserInteractable
{
    [Header("Rockets")]
    public AdversityProjectile RocketPrefab;
    public float RocketSpawnX;
    public float RocketVelocity;

    [Header("Minions")]
    public BossTwoMinion2 MinionPrefab;
    public float[] MinionSpawnX;
    /// <summary>
    /// One flag per index 0 to 8, set while a minion occupies that lane; spawning keeps at most
    /// three set.
    /// </summary>
    private bool[] _minionsOnPosition;

    public BossTwoShield2 BossShieldPrefab;
    public float BossShieldSpawnX;
    private GameObject _bossShield = null;

    [Header("Corrsair")]
    public GameObject Corrsair;

    [Header("Cannons")]
    public Transform[] Cannons;    

    /// <summary>
    /// Maps each lane 1 to 9 to the cannon indices allowed to fire at it, so Cannons needs at least
    /// seven entries.
    /// </summary>
    private Dictionary<int, int[]> _positionCannonsMap;
    /// <summary>
    /// Set while a cannon is aiming and cleared when it fires.
    /// </summary>
    private bool[] _cannonInUse;

    [Header("Difficulty")]
    public BossTwoifficultyParameters2[] DifficultyParameters;
    /// <summary>
    /// Lane the boss occupies, 1 to 9; it starts at 0, so the first pick only excludes lane 1.
    /// </summary>
    private int _selectedYPosition;
    private int _actualDifficulty;

    [Header("Particles")]
    public GameObject BossDefeatedExplosionParticle;

    [Header("Animators")]
    public Animator ShipAnimator;
    public Animator CorrsairAnimator;

    [Header("Rope")]
    public LineRenderer ropeLineRend;
    public Transform ropeStartPoint;
    public Transform ropeEndPoint;

    private OnceInSeconds _hitOnceInSecond = new OnceInSeconds(1f);
    private bool isBossDefeted;
    private float timer;
    private bool _escapeAnimationEnded;
    private void Awake()
    {
        // Copies the difficulty-dependent starting life, which Interact also reads again for its
        // thresholds.
        LifePoints = DifficultyLifePoints.Get();
    }

    private void Update()
    {
        if (!isBossDefeted)
        {
            // While the fight runs, the rope is redrawn between its two points only while the end
            // hangs below the start.
            if (ropeEndPoint.position.y < ropeStartPoint.position.y)
            {
                ropeLineRend.SetPosition(0, ropeStartPoint.position);
                ropeLineRend.SetPosition(1, ropeEndPoint.position);
            }
        }

        // After defeat the rope end slides to the start over about one second of unscaled time, so
        // the slow-motion time scale does not stretch it.
        if (isBossDefeted && timer <= 1f)
        {            
            ropeLineRend.SetPosition(1, Vector3.Lerp(ropeEndPoint.position, ropeStartPoint.position, timer));
            timer += Time.unscaledDeltaTime;
        }    
    }
    
    public override void BeginBossFight()
    {        
        CyferBlat.instance.ShowEquationFrame();
        _cannonInUse = new bool[Cannons.Length];; _cannonInUse.FillWith(false);

        ShipAnimator.SetTrigger("ShowUp");

        _positionCannonsMap = new Dictionary<int, int[]>() {
            {9, new []{ 0,1 } },
            {8,new[] { 0,1 } },
            {7,new[] { 0,1 } },
            {6,new[] { 2,3 } },
            {5,new[] { 2,3,4 } },
            {4,new[] { 4,5 } },
            {3,new[] { 5,6 } },
            {2,new[] { 5,6 } },
            {1,new[] { 5,6 } } };
        Messenger.AddListener(Message.PlayerHitTower, PlayerLostLife);
    }    

    public void ShowUpAnimationEnded()
    {
        // Starts the rocket loop, clears the minion lane flags and sends the boss to its first
        // lane.
        StartCoroutine("BossLoopCoroutine");        
        
        _minionsOnPosition = new bool[9]; _minionsOnPosition.FillWith(false);
        SelectNewPosition();
        ChangePosition();
    }

    /// <summary>
    /// Each cycle lasts RocketShootDelay seconds: 0.3 s, then RocketShootDelay minus 0.5 s of
    /// warning, then 0.2 s; a delay of 2 gives 0.3 + 1.5 + 0.2. It restarts itself by name, so
    /// StopCoroutine with that name can end it.
    /// </summary>
    IEnumerator BossLoopCoroutine()
    {
        yield return new WaitForSeconds(0.3f);

        // Integer Random.Range excludes the upper bound, so the lane is 1 to 9.
        int position = Random.Range(1, 10);
        
        int cannon = -1;
        // Retries until it draws a cannon whose flag is clear; ShootRocket clears the flag again.
        do { cannon = _positionCannonsMap[position].RandomElement(); }
        while (_cannonInUse[cannon]);
        _cannonInUse[cannon] = true;

        PrepareCannon(position, cannon);
        RocketsWarningPanel.instance.ShowWarning(position);
        yield return new WaitForSeconds(DifficultyParameters[_actualDifficulty].RocketShootDelay - 0.5f);

        ShootRocket(position, cannon);

        yield return new WaitForSeconds(0.2f);
        RocketsWarningPanel.instance.HideWarning(position);
        StartCoroutine("BossLoopCoroutine");
    }

    IEnumerator SpawnMinionCoroutine()
    {
        yield return new WaitForSeconds(DifficultyParameters[_actualDifficulty].MinionSpawnDelay);

        SpawnMinionOnRandomPosition();

        // Before the next spawn cycle, waits until fewer than three lanes hold minions, capping
        // them at three.
        yield return new WaitUntil(() => _minionsOnPosition.Count(p => p) < 3);
        StartCoroutine("SpawnMinionCoroutine");
    }

    private void PrepareCannon(int position, int cannonNo)
    {
        // The turn ends 0.2 s before the shot, since the loop waits RocketShootDelay minus 0.5 s;
        // with a delay of 2 the turn takes 1.3 s.
        float rotationTime = DifficultyParameters[_actualDifficulty].RocketShootDelay - 0.7f;

        // Target is the lane centre at x = -8; lane 5 gives y = 4.5.
        Vector3 rocketWorldPosition = new Vector3(-8f, position - 1 + 0.5f);        
        Vector2 directionToRocket = (Vector2)(rocketWorldPosition - Cannons[cannonNo].position);
        
        var distance = directionToRocket.magnitude;
        var direction = directionToRocket / distance;

        // Adding 180 degrees turns the cannon's negative x axis, not its positive one, toward the
        // target.
        var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg +180f;
        iTween.RotateTo(Cannons[cannonNo].gameObject, Quaternion.AngleAxis(angle, Vector3.forward).eulerAngles, rotationTime);
    }

    private void ShootRocket(int position, int cannon)
    {
        Vector3 rocketWorldPosition = new Vector3(-8f, position - 1 + 0.5f);
        Vector2 directionToRocket = (Vector2)(rocketWorldPosition - Cannons[cannon].position);

        var distance = directionToRocket.magnitude;
        var direction = directionToRocket / distance;

        // The rocket starts at the cannon with z 0 and flies straight along the aim direction.
        var newRocket = RocketPrefab.GetPooledInstance<AdversityProjectile>();
        newRocket.transform.position = new Vector3(
            Cannons[cannon].position.x, 
            Cannons[cannon].position.y);        
        newRocket.movementVector = direction;
        newRocket.Velocity = RocketVelocity;

        // Frees the cannon for a later cycle.
        _cannonInUse[cannon] = false;
    }

    private void SpawnMinionOnRandomPosition()
    {
        if (_minionsOnPosition.Count(p => p) < 3)
        {
            int position;
            // Random.Range(1, 9) yields lanes 1 to 8 only; the loop finds a free one because fewer
            // than three are taken.
            do { position = Random.Range(1, 9); }
            while (_minionsOnPosition[position]);

            SpawnMinion(position);
        }
    }

    private void SpawnMinion(int position)
    {
        var minion = Instantiate(MinionPrefab);
        // The minion appears at (10, 10) and flies over 2 seconds to a random spawn column at
        // height position - 1.
        minion.transform.position = new Vector3(10f, 10f, 0f);
        Vector3 pos = new Vector3(MinionSpawnX.RandomElement(), position - 1, 0f);
        iTween.MoveTo(minion.gameObject, pos, 2f);
        minion.BossController = this;
        // Stores the world y; the minion passes it back through ToKalkuliloPosition when reporting
        // its death.
        minion.MinionPosition = pos.y;
        _minionsOnPosition[position] = true;
    }

    public void OnMinionDied(int minionPosition)
    {
        // Frees the lane so SpawnMinionCoroutine may spawn there again.
        _minionsOnPosition[minionPosition] = false;
        Destroy(_bossShield);
        _bossShield = null;
    }

    private void SelectNewPosition()
    {
        int y;
        // The new lane differs from the current one by at least 2; from lane 5 the choices are 1,
        // 2, 3, 7, 8 or 9.
        do { y = Random.Range(1, 10); }
        while (Mathf.Abs(y - _selectedYPosition) < 2);
        _selectedYPosition = y;

        // The panel shows an equation for the chosen lane, then refreshes its hidden numbers.
        FindObjectOfType<CyferBlat>().SetEquationOnPanel(y);
        CyferBlat.instance.OnRefreshCyferBlatHiddenNumbers();
    }

    private void ChangePosition()
    {
        // Lane 4 gives y = 4.5, the same lane centre rockets aim at.
        var groundIndex = _selectedYPosition - 1;
        var newPosition = new Vector2(Corrsair.transform.position.x, groundIndex + 1.5f);
        iTween.MoveTo(Corrsair, newPosition, 2f);
    }

    public void Interact(WeaponBase laser)
    {
        // Hits are ignored once life is zero or when _hitOnceInSecond.Check() returns false.
        if (LifePoints <= 0 || !_hitOnceInSecond.Check())
        {
            return;
        }

        LifePoints--;
        Messenger.Broadcast(Message.BossGotHit);
        CorrsairAnimator.SetTrigger("BossGotHit");

        // Each hit picks the new lane at once, but the boss travels there 0.5 s later through
        // Invoke.
        SelectNewPosition();

        // Thresholds use the starting life: with 10 points, floor(20 / 3) = 6 raises difficulty to
        // 1 and starts minion spawning, and floor(10 / 3) = 3 raises it to 2.
        if (LifePoints == Mathf.FloorToInt(DifficultyLifePoints.Get() * 2f / 3f))
        {
            _actualDifficulty++;
            SetCyferBlat(DifficultyParameters[_actualDifficulty].HiddenNumbers);
            StartCoroutine("SpawnMinionCoroutine");        
        }

        if (LifePoints == Mathf.FloorToInt(DifficultyLifePoints.Get() / 3f))
        {
            _actualDifficulty++;
            SetCyferBlat(DifficultyParameters[_actualDifficulty].HiddenNumbers);
        }

        if (LifePoints == 0)
        {
            OnBossDefeated();
        }

        Invoke("ChangePosition", 0.5f);
    }

    /// <summary>
    /// Broadcasts a numeric-panel format with the given count of hidden numbers over the
    /// PlayerEneteredFormatArea message.
    /// </summary>
    private void SetCyferBlat(int hiddenNumbers)
    {
        CyferBlatFormatArea area = new CyferBlatFormatArea();
        area.HideNumbers = hiddenNumbers;
        area.PanelType = CyferBlat.PanelType.Numeric;
        area.changeStateOnStart = true;

        Messenger.Broadcast<CyferBlatFormatArea>(Message.PlayerEneteredFormatArea, area);
    }

    private void OnBossDefeated()
    {        
        StartCoroutine("OnBossDefeatedCoroutine");
        // Switches Update from tracking the rope to pulling it in.
        isBossDefeted = true;
    }

    private void HideRocketWarnings()
    {
        // Lanes 1 to 9, matching those the rocket loop can warn about.
        for (int i = 1; i <= 9; i++)
        {
            RocketsWarningPanel.instance.HideWarning(i);
        }
    }

    IEnumerator OnBossDefeatedCoroutine()
    {
        StopCoroutine("BossLoopCoroutine");
        StopCoroutine("SpawnMinionCoroutine");
        HideRocketWarnings();

        FindObjectOfType<CyferBlat>().ResetPanel();
        // Each surviving minion removes itself and its shields.
        var livingMinions = FindObjectsOfType<BossTwoMinion2>();
        foreach (var minion in livingMinions)
        {
            minion.OnBossDefeated();
        }

        // Time scale eases from 1 to 0.1 over 0.5 s through SetTimeScale.
        Hashtable slowDownParameters = new Hashtable();
        slowDownParameters.Add("from", 1);
        slowDownParameters.Add("to", 0.1f);
        slowDownParameters.Add("time", 0.5f);
        slowDownParameters.Add("onupdate", "SetTimeScale");
        iTween.ValueTo(gameObject, slowDownParameters);

        CorrsairAnimator.SetTrigger("BossDies");
        StartCoroutine("BossExplosion");
        
        // A realtime wait, so the 2 s are not stretched by the slowed time scale.
        yield return new WaitForSecondsRealtime(2f);

        Hashtable speedUpParameters = new Hashtable();
        speedUpParameters.Add("from", 0.1f);
        speedUpParameters.Add("to", 1);
        speedUpParameters.Add("time", 0.5f);
        speedUpParameters.Add("onupdate", "SetTimeScale");
        iTween.ValueTo(gameObject, speedUpParameters);

        Time.timeScale = 1f;
        
        // The level finishes 0.2 s after EscapeAnimationEnded has been called.
        yield return new WaitUntil(() => _escapeAnimationEnded);
        yield return new WaitForSeconds(0.2f);

        LevelStatisticsManager.instance.OnBossLevelFinish();        
    }

    void SetTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;
    }

    public void EscapeAnimationEnded()
    {
        _escapeAnimationEnded = true;
    }

    IEnumerator BossExplosion()
    {
        // Eight bursts 0.1 s apart; one random value offsets both x and y, so the bursts lie on a
        // diagonal through the boss.
        for (int i = 0; i < 8; i++)
        {
            float randPosition = Random.Range(-1f, 1f);
            Instantiate(BossDefeatedExplosionParticle,
                Corrsair.transform.position + new Vector3(randPosition, randPosition),
                Quaternion.identity
                );

            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.2f);
        // Ends the explosion sequence by broadcasting BossDefeated.
        DestroyBossGameobject();
    }

    void PlayerLostLife()
    {
        CorrsairAnimator.SetTrigger("PlayerGotHit");
    }

    void DestroyBossGameobject()
    {
        Messenger.Broadcast(Message.BossDefeated);
    }
}
