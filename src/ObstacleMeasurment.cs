/*
 * Collects answer statistics for one obstacle. Start subscribes to player messages and calls
 * OnComponentEnable, which creates fresh ObstacleMeasurmentData, registers it with
 * LevelMeasurmentManager and spawns a trigger that later calls StartObstacleStats. That call makes
 * this instance the manager's currentObstacleMeasurment and timestamps when the number cube
 * appears. Every handler and Update check that shared field, so only the obstacle in play records
 * anything. StopObstacleStats stores the result and clears the field. Times are milliseconds since
 * numberCubeVisibleTime, and -1 marks a value not yet recorded.
 */
using System;
using UnityEngine;

public class ObstacleMeasurment : MonoBehaviour
{
    public ObstacleMeasurmentData obstacleMeasurmentData;
    private int hideNumbers;
    private CyferBlat.PanelType panelType;



    void Start()
    {
        Messenger.AddListener<int>(Message.PlayerPositionSelected, MoveToPositionByHandle);
        Messenger.AddListener(Message.SliderOnBeginDrag, OnSliderBeginDrag);
        Messenger.AddListener(Message.SliderOnDrag, OnSliderDrag);
        OnComponentEnable();
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<int>(Message.PlayerPositionSelected, MoveToPositionByHandle);
        Messenger.RemoveListener(Message.SliderOnBeginDrag, OnSliderBeginDrag);
        Messenger.RemoveListener(Message.SliderOnDrag, OnSliderDrag);
    }
    /// <summary>
    /// While this obstacle is current, tags it with the power-up in effect. A level speed above or
    /// below the starting speed takes precedence over a changed time scale. The type is only
    /// overwritten, never reset to none, so the obstacle keeps the last power-up seen during it.
    /// </summary>
    private void Update()
    {
        if (LevelMeasurmentManager.instance.currentObstacleMeasurment == this)
        {
            //grabbing power up
            if (LevelSpeedManager.instance.LevelSpeed != LevelSpeedManager.instance.StartingLevelSpeed)
            {
                if (LevelSpeedManager.instance.LevelSpeed > LevelSpeedManager.instance.StartingLevelSpeed)
                {
                    obstacleMeasurmentData.powerUpType = Enums.PowerUpType.speedUp;
                }
                else{
                    obstacleMeasurmentData.powerUpType = Enums.PowerUpType.speedDown;
                }
            }
            else if (Time.timeScale != 1f)
            {
                obstacleMeasurmentData.powerUpType = Enums.PowerUpType.slowMo;
            }
        }
    }
    /// <summary>
    /// The trigger prefab is parented under the first child of the NumberCube's object and wired
    /// back to this instance, so the player touching it starts the stats. The cube's target height
    /// is copied in as the value a correct selection must match.
    /// </summary>
    public void OnComponentEnable()
        {
            obstacleMeasurmentData = new ObstacleMeasurmentData(true);
            var numberCubeOBJ = GetComponentInChildren<NumberCube>().gameObject.transform.GetChild(0).gameObject;
            GameObject triggerObject = Instantiate(LevelAssetsManager.instance.NumberCubeMeasurmentTrigger_prefab, numberCubeOBJ.transform);
            NumberCubeMeasurmentTrigger trigger = triggerObject.GetComponent<NumberCubeMeasurmentTrigger>();
            trigger.SetObstacleMeasurment(this);
            obstacleMeasurmentData.numberCubeValue = this.gameObject.GetComponent<RandomHeightObstacle>().GetCubeHeight().Value;
            LevelMeasurmentManager.instance.AddMeasurmentData(obstacleMeasurmentData);
        }

    /// <summary>
    /// Reached from both NumberCubeMeasurmentTrigger and NumberCubeVisibilty, and a later call
    /// restarts the clock and replaces the current obstacle. visibleNumbers counts shown digits out
    /// of nine, so with 3 hidden it records 6.
    /// </summary>
    internal void StartObstacleStats()
    {
        Debug.Log("Start ObstacleStats " + obstacleMeasurmentData.obstacleId + "  " + gameObject.name);
        LevelMeasurmentManager.instance.currentObstacleMeasurment = this;
        obstacleMeasurmentData.numberCubeVisibleTime = DateTime.Now;
        obstacleMeasurmentData.timePlayed = GameManager.instance.currentUserProgress.totalTimePlayed + LevelStatisticsManager.instance.LeveLTimePlayed;
        obstacleMeasurmentData.gameSpeed = GameManager.instance.gameSpeedSelected;
        obstacleMeasurmentData.visibleNumbers = 9 - CyferBlat.instance.HiddenNumbers;
        obstacleMeasurmentData.PanelType = CyferBlat.instance.VisiblePanel;
        obstacleMeasurmentData.controlType = GameManager.instance.currentUserProgress.userSettings.movementType;
    }

    /// <summary>
    /// Ignored unless this is the current obstacle, so a late or repeated call for an obstacle
    /// already stopped or replaced changes nothing.
    /// </summary>
    internal void StopObstacleStats(bool answer)
    {
        if (LevelMeasurmentManager.instance.currentObstacleMeasurment == this)
        {
            obstacleMeasurmentData.correctAnswer = answer;
            LevelMeasurmentManager.instance.currentObstacleMeasurment = null;
            Debug.Log("Stop ObstacleStats " + obstacleMeasurmentData.obstacleId + "  " + answer + "  " + gameObject.name);
        }

    }

    /// <summary>
    /// Handles each height the player selects while this obstacle is current. The first selection
    /// sets responseTimeUp and firstHeight, and the first selection equal to numberCubeValue sets
    /// responseTimeCorrectAnswer. heightCorrection stays 0 until a later selection differs from the
    /// first: choosing 3 then 5 stores 2, and choosing 5 then 3 stores -2.
    /// </summary>
    void MoveToPositionByHandle(int position)
    {

        if (LevelMeasurmentManager.instance.currentObstacleMeasurment != null)
        {
            if (LevelMeasurmentManager.instance.currentObstacleMeasurment == this)
            {
                if (obstacleMeasurmentData.responseTimeUp < 0)
                {
                    double responsetime = ((DateTime.Now) - obstacleMeasurmentData.numberCubeVisibleTime).TotalMilliseconds;
                    obstacleMeasurmentData.responseTimeUp = responsetime;
                }
                if (obstacleMeasurmentData.responseTimeCorrectAnswer < 0 && obstacleMeasurmentData.numberCubeValue == position)
                {
                    double responsetime = ((DateTime.Now) - obstacleMeasurmentData.numberCubeVisibleTime).TotalMilliseconds;
                    obstacleMeasurmentData.responseTimeCorrectAnswer = responsetime;
                }

                if (obstacleMeasurmentData.firstHeight < 0)
                {
                    obstacleMeasurmentData.firstHeight = (position);
                }
                else if (obstacleMeasurmentData.heightCorrection == 0)
                {
                    obstacleMeasurmentData.heightCorrection = (position - obstacleMeasurmentData.firstHeight);
                }
            }
        }


    }
    /// <summary>
    /// Records responseTimeMove from the first drag event while current and then unsubscribes, so
    /// later drags leave it unchanged.
    /// </summary>
    void OnSliderDrag()
    {
        if (LevelMeasurmentManager.instance.currentObstacleMeasurment == this)
        {
            if (obstacleMeasurmentData != null)
            {
                Messenger.RemoveListener(Message.SliderOnDrag, OnSliderDrag);
                obstacleMeasurmentData.responseTimeMove = (((DateTime.Now) - obstacleMeasurmentData.numberCubeVisibleTime).TotalMilliseconds);
            }
        }
    }
    /// <summary>
    /// Same pattern as OnSliderDrag for the start of a drag, stored in responseTimeDown.
    /// </summary>
    void OnSliderBeginDrag()
    {
        if (LevelMeasurmentManager.instance.currentObstacleMeasurment == this)
        {
            if (obstacleMeasurmentData != null)
            {
                Messenger.RemoveListener(Message.SliderOnBeginDrag, OnSliderBeginDrag);
                obstacleMeasurmentData.responseTimeDown = (((DateTime.Now) - obstacleMeasurmentData.numberCubeVisibleTime).TotalMilliseconds);
            }
        }
    }
}
/// <summary>
/// Serializable record of one obstacle's statistics; without defaultValues every field keeps its
/// type default.
/// </summary>
[Serializable]
public class ObstacleMeasurmentData
{
    public string appVersion;
    public DateTime levelStartTime;

    public int profileId;
    public int worldId;
    public int levelId;
    public int obstacleId;
    public int sessionId;
    //distances
    public int numberCubeValue;

    public CyferBlat.PanelType PanelType;
    public int visibleNumbers;
    public Enums.PowerUpType powerUpType;
    //time
    public int firstHeight;
    public int heightCorrection;
    public DateTime numberCubeVisibleTime;
    public double responseTimeDown;
    public double responseTimeUp;
    public double responseTimeMove;
    public double responseTimeCorrectAnswer;
    //counters
    public bool correctAnswer;
    public double timePlayed;

    public float gameSpeed;

    public Enums.PlayerMovementType controlType;

    /// <summary>
    /// With defaultValues, ids and response times start at -1 as not-set markers that
    /// MoveToPositionByHandle and the slider handlers test with &lt; 0; appVersion is read from
    /// GameManager at construction.
    /// </summary>
    public ObstacleMeasurmentData(bool defaultValues)
    {
        if (defaultValues)
        {
            appVersion = GameManager.instance.ApplicationVersion;
            profileId = -1;
            levelStartTime = DateTime.MinValue;
            worldId = -1;
            levelId = -1;
            obstacleId = -1;
            sessionId = -1;
            numberCubeValue = -1;
            visibleNumbers = 9;
            PanelType = CyferBlat.PanelType.Numeric;
            powerUpType = Enums.PowerUpType.none;
            firstHeight = -1;
            heightCorrection = 0;
            responseTimeDown = -1;
            responseTimeUp = -1;
            responseTimeMove = -1;
            responseTimeCorrectAnswer = -1;
            correctAnswer = false;
            timePlayed = -1;
            gameSpeed = 5f;

        }
    }

    //CSV SECTION
    public string GetCSVLine()
    {
        // Builds one comma-separated row of 21 columns in this append order, which differs from
        // field order (profileId comes after timePlayed); numberCubeVisibleTime is not written.
        // Enums are written by name and levelStartTime as a UTC file time.
        char separator = ',';
        System.Text.StringBuilder sr = new System.Text.StringBuilder();
        sr.Append(appVersion);
        sr.Append(separator);
        sr.Append(levelStartTime.ToFileTimeUtc());
        sr.Append(separator);
        sr.Append(worldId);
        sr.Append(separator);
        sr.Append(levelId);
        sr.Append(separator);
        sr.Append(obstacleId);
        sr.Append(separator);
        sr.Append(sessionId);
        sr.Append(separator);
        sr.Append(PanelType.ToString());
        sr.Append(separator);
        sr.Append(visibleNumbers);
        sr.Append(separator);
        sr.Append(powerUpType.ToString());
        sr.Append(separator);
        sr.Append(numberCubeValue);
        sr.Append(separator);
        sr.Append(firstHeight);
        sr.Append(separator);
        sr.Append(heightCorrection);
        sr.Append(separator);
        sr.Append(responseTimeDown.ToString(System.Globalization.CultureInfo.InvariantCulture));
        sr.Append(separator);
        sr.Append(responseTimeUp.ToString(System.Globalization.CultureInfo.InvariantCulture));
        sr.Append(separator);
        sr.Append(responseTimeMove.ToString(System.Globalization.CultureInfo.InvariantCulture));
        sr.Append(separator);
        sr.Append(responseTimeCorrectAnswer.ToString(System.Globalization.CultureInfo.InvariantCulture));
        sr.Append(separator);
        sr.Append(correctAnswer);
        sr.Append(separator);
        sr.Append(timePlayed.ToString(System.Globalization.CultureInfo.InvariantCulture));
        sr.Append(separator);
        sr.Append(profileId);
        sr.Append(separator);
        sr.Append(gameSpeed.ToString(System.Globalization.CultureInfo.InvariantCulture));
        sr.Append(separator);
        sr.Append(controlType.ToString());
        return sr.ToString();
    }

}
