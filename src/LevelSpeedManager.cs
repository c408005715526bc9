/*
 * Keeps the level's scroll speed: a base chosen by difficulty, plus timed bonuses clamped to a
 * range, capped at 25 overall. Setting the base broadcasts the new-to-old ratio as
 * SM_LevelSpeedChanged. A portal or hyperspace jumps to 25 and eases back down over a time
 * estimated from the distance to the exit portal and a curve average measured once at start.
 */
using System.Collections;
using UnityEngine;

public class LevelSpeedManager : MonoBehaviour
{
    public static LevelSpeedManager instance;

    const float PortalEnterSpeed = 25;
    public const float MaximumSpeed = 25;

    [SerializeField]
    private float _maxAffectorsSum = 5;
    /// <summary>
    /// Set in Start to 1 minus the starting speed, so with the base at the starting speed bonuses
    /// cannot push the speed below 1; a starting speed of 5 gives a floor of -4 for the sum.
    /// </summary>
    private float _minAffectorsSum = 0;

    [SerializeField]
    private float _actualAffectorsSum = 0;

    private float _levelStartSpeed = 0;
    private float _actualUnaffectedSpeed = 0;
    private float _actualSpeed = 0;

    private int _affectorsCount = 0;

    [Range(1f, 15f)]
    public float EasyLevelSpeed;
    [Range(1f, 15f)]
    public float NormalLevelSpeed;
    [Range(1f, 15f)]
    public float HardLevelSpeed;

    [HideInInspector]
    public float SpeedMultiplier;
    [HideInInspector]
    public float ReferenceSpeed = 5f;

    [HideInInspector]
    public float StartingLevelSpeed;

    private float _averageOfPortalCurve = 0.5f;
    private float _valueOfPortalCurve = 0f;
    private int _dataCountOfPortalCurve = 0;

    private float AffectorsSum
    {
        get
        {
            if (_actualAffectorsSum > _maxAffectorsSum)
                return _maxAffectorsSum;
            else if (_actualAffectorsSum < _minAffectorsSum)
                return _minAffectorsSum;
            else
                return _actualAffectorsSum;
        }
    }

    public float LevelSpeed
    {
        get
        {
            if (_actualSpeed + AffectorsSum > MaximumSpeed)
                return MaximumSpeed;
            else
                return _actualSpeed + AffectorsSum;
        }
        private set
        {
            var oldSpeed = LevelSpeed;
            _actualSpeed = value;
            var newSpeed = LevelSpeed;

            // The first set after start, from 0, gives an infinite ratio, which is not broadcast.
            var ratio = newSpeed / oldSpeed;
            if (ratio != float.PositiveInfinity)
            {
                Messenger.Broadcast<float>(Message.LevelSpeedChanged, ratio);
            }
        }
    }

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // The inspector value is replaced by the game's selected speed, or by 5 when no
        // GameManager exists.
        if (GameManager.instance == null)
            NormalLevelSpeed = 5f;
        else
            NormalLevelSpeed = GameManager.instance.gameSpeedSelected;

        SpeedMultiplier = NormalLevelSpeed / ReferenceSpeed;
    }

    public void Start()
    {
        switch ((Enums.Difficulty)PlayerPrefs.GetInt("Difficulty", 1))
        {
            case Enums.Difficulty.easy:
                StartingLevelSpeed = EasyLevelSpeed;
                break;
            case Enums.Difficulty.normal:
                StartingLevelSpeed = NormalLevelSpeed;
                break;
            case Enums.Difficulty.hard:
                StartingLevelSpeed = HardLevelSpeed;
                break;
            default:
                StartingLevelSpeed = NormalLevelSpeed;
                Debug.Log("Poziom trudności domyślny (Normal)");
                break;
        }

        _minAffectorsSum = -StartingLevelSpeed + 1f;

        Messenger.AddListener<float, float>(Message.PlayerAffectedByHorizontalSpeedBonus, AffectSpeed);
        Messenger.AddListener<Portal>(Message.PlayerEnteredPortal, PortalSpeedUp);
        Messenger.AddListener<Portal>(Message.PlayerEnteredHyperspace, PortalSpeedUp);

        SetLevelSpeed(StartingLevelSpeed);

        CalculateAverageOfCurve();
    }

    public void SetLevelSpeed(float newSpeed)
    {
        float speedDifference = newSpeed - _actualUnaffectedSpeed;
        _actualUnaffectedSpeed = newSpeed;
        // Only the change is added, so at start, with both values at 0, SetLevelSpeed(5) sets the
        // base to 5.
        LevelSpeed += speedDifference;
    }
    public void AffectSpeed(float horizontalSpeed, float time)
    {
        StartCoroutine(AffectSpeedCoroutine(horizontalSpeed, time));
    }

    private IEnumerator AffectSpeedCoroutine(float horizontalSpeed, float time)
    {
        // The raw sum stays unclamped, so removing each bonus restores it exactly: two +4 bonuses
        // give 8, read as 5, and 4 again after one ends. These changes send no
        // SM_LevelSpeedChanged.
        _actualAffectorsSum += horizontalSpeed;
        _affectorsCount++;

        yield return new WaitForSeconds(time);

        _actualAffectorsSum -= horizontalSpeed;
        _affectorsCount--;
    }

    public void PortalSpeedUp(Portal exitPortal)
    {
        PlayerController player = FindObjectOfType<PlayerController>();
        float xPosDifference = exitPortal.transform.position.x - player.transform.position.x;

        LevelSpeed = PortalEnterSpeed;

        // E.g. with a base of 5, the default average of 0.5 and the exit 15 units ahead: (25 + 5)
        // * 0.5 = 15, and 15 / 15 = 1 s plus 0.5 s for the portal gives a 1.5 s ease from 25 back
        // to 5.
        float averageSpeed = (LevelSpeed + _actualUnaffectedSpeed) * _averageOfPortalCurve;
        float platformTime = xPosDifference / averageSpeed;

        float portalTime = 0.5f;

        float animationTime = platformTime + portalTime;

        Hashtable ht = new Hashtable();

        ht.Add("from", LevelSpeed);
        ht.Add("to", _actualUnaffectedSpeed);
        ht.Add("time", animationTime);
        ht.Add("easetype", iTween.EaseType.easeInCubic);
        // iTween calls SetSpeedCallback by name on each update, so every step goes through the
        // setter and broadcasts a ratio.
        ht.Add("onupdate", "SetSpeedCallback");

        iTween.ValueTo(this.gameObject, ht);
    }

    public void SetSpeedCallback(float speed)
    {
        LevelSpeed = speed;
    }

    private void CalculateAverageOfCurve()
    {
        Hashtable ht = new Hashtable();

        ht.Add("from", 1);
        ht.Add("to", 0);
        ht.Add("time", 2);
        ht.Add("easetype", iTween.EaseType.easeInCubic);
        ht.Add("onupdate", "GetAverageOfCurveData");
        ht.Add("oncomplete", "SetAverageOfCurveData");

        // Samples the same easeInCubic curve from 1 to 0 over 2 s; until it completes,
        // PortalSpeedUp uses the default average of 0.5.
        iTween.ValueTo(this.gameObject, ht);
    }
    private void GetAverageOfCurveData(float actualValue)
    {
        _valueOfPortalCurve += actualValue;
        _dataCountOfPortalCurve++;
    }

    private void SetAverageOfCurveData()
    {
        _averageOfPortalCurve = _valueOfPortalCurve / _dataCountOfPortalCurve;
    }

    private void OnApplicationQuit()
    {
        // Removing the key on quit means the next session starts with the default difficulty.
        PlayerPrefs.DeleteKey("Difficulty");
    }
}
