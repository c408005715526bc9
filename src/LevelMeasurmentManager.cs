/*
 * Collects obstacle measurements during one level and hands them on when the level ends. Start
 * caches the profile, world and level ids and a fresh session id from GameManager. Each added
 * measurement is stamped with these ids and with its list position as obstacle id. On finish or
 * loss the list is restamped with the level start time and passed to MeasurmentManager, which
 * sends it or writes it to disk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelMeasurmentManager : LevelComponent
{

    public static LevelMeasurmentManager instance;

    DateTime startLevelTime; //DateTime jest typem wartościowym nie null
    int profileId;
    int worldId;
    int levelId;
    int sessionId;

    public List<ObstacleMeasurmentData> measurmentDataToSave;

    public ObstacleMeasurment currentObstacleMeasurment;
    /// <summary>
    /// Index of the most recently added item; -1 until the first one arrives.
    /// </summary>
    int currentObstacleMeasurmentData = -1;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        measurmentDataToSave = new List<ObstacleMeasurmentData>();
    }

    private void Start()
    {
        // Without a GameManager the ids stay 0.
        if (GameManager.instance != null)
        {
            profileId = GameManager.instance.currentProfil.profilId;
            worldId = GameManager.instance.currentStage;
            levelId = GameManager.instance.currentLevel;

            sessionId = GameManager.instance.currentUserProgress.GetNextSessionId();
        }
    }

    protected override void OnLevelStart()
    {
        startLevelTime = DateTime.Now;
    }

    protected override void OnLevelFinish()
    {
        AddToMeasurmentManagerAndSave();
    }

    protected override void OnLevelLost()
    {
        AddToMeasurmentManagerAndSave();
    }

    public void AddMeasurmentData(ObstacleMeasurmentData omd)
    {
        // Reading Count before Add gives the new item's index, so obstacle ids run 0, 1, 2 in the
        // order items are added.
        currentObstacleMeasurmentData = measurmentDataToSave.Count;
        measurmentDataToSave.Add(omd);
        // ObstacleMeasurmentData is a reference type, as the indexer assignment below requires, so
        // these writes after Add reach the stored item.
        omd.profileId = profileId;
        omd.levelStartTime = startLevelTime;
        omd.worldId = worldId;
        omd.levelId = levelId;
        omd.obstacleId = currentObstacleMeasurmentData;
        omd.sessionId = sessionId;
    }

    private void AddToMeasurmentManagerAndSave()
    {
        // Items added before OnLevelStart ran carry the default start time; this loop gives every
        // item the time recorded at level start.
        for (int i = 0; i < measurmentDataToSave.Count; i++)
        {
            measurmentDataToSave[i].levelStartTime = startLevelTime;
        }

        MeasurmentManager.instance.AddData(measurmentDataToSave);
        MeasurmentManager.instance.SendOrSaveData();
    }
}
