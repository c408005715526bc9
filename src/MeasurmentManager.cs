/*
 * Keeps measurement data across scenes and tries to upload it after each level, falling back to
 * daily CSV files. SendOrSaveData runs a coroutine that first resends profiles if they are marked
 * dirty, then sends all in-memory measurements with the current level statistics. On success it
 * uploads the saved CSV backlog, and on failure SaveData appends measurements and statistics to
 * the day's files. ProfilManager.ProfilesDirty is shared state: a clean profile upload clears it,
 * and an HTTP error on level data sets it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class MeasurmentManager : MonoBehaviour
{
    public static MeasurmentManager instance;

    /// <summary>
    /// Filled by LevelMeasurmentManager through AddData, and emptied after a successful upload or
    /// after being written to disk.
    /// </summary>
    public List<ObstacleMeasurmentData> allGatheredData;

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
        // Keeps the single instance alive across scene loads, so gathered data outlives the level
        // scene.
        DontDestroyOnLoad(this);

        allGatheredData = new List<ObstacleMeasurmentData>();
    }

    internal void AddData(List<ObstacleMeasurmentData> measurmentDataToSave)
    {
        allGatheredData.AddRange(measurmentDataToSave);
    }

    internal void SendOrSaveData()
    {
        StartCoroutine("SendOrSaveCoroutine");
    }

    IEnumerator SendOrSaveCoroutine()
    {
        // Reachability only says a network path may exist; real failures are read from each
        // request's error flags below.
        bool canSendData = Application.internetReachability != NetworkReachability.NotReachable;
        if (canSendData && ProfilManager.ProfilesDirty)
        {
            var request = KalkuliloServer.GetPostProfilesRequest(ProfilManager.ReadAllProfiles().ToList());
            yield return request.SendWebRequest();
            if (!request.isNetworkError
                && !request.isHttpError)
            {
                ProfilManager.ProfilesDirty = false;
            }
            // Only a network error stops the level-data upload; after an HTTP error on profiles
            // the upload is still tried and the dirty flag stays set.
            canSendData = !request.isNetworkError;
        }

        bool dataSent = false;
        if (canSendData)
        {
            LevelStatisticsDTO levelStatistics = LevelStatisticsManager.instance.GetLevelStatistics();

            var request = KalkuliloServer.GetPostLevelDataRequest(allGatheredData, levelStatistics);
            yield return request.SendWebRequest();
            if (!request.isNetworkError
                && !request.isHttpError)
            {
                dataSent = true;
            }
            else if (request.isHttpError)
            {
                // An HTTP error marks profiles dirty, so the next run sends them again before the
                // level data.
                ProfilManager.ProfilesDirty = true;
            }
            canSendData = !dataSent; //jeżeli dane zostały wysłane - status wysyłania danych na false
        }

        // Data goes to disk when there is no connection, when the profile upload hits a network
        // error, or when the level-data upload fails.
        if (!dataSent)
        {
            SaveData();
        }
        else
        {
            // The in-memory data has reached the server, so only earlier files remain to upload.
            allGatheredData.Clear();
            // The pattern Kalkulilo_* does not match KalkuliloStats_ files, because the underscore
            // must follow Kalkulilo directly, so each file is handled by one of the two loops
            // only. Subfolders are searched too.
            string[] dataFiles = Directory.GetFiles(Application.persistentDataPath, "Kalkulilo_*", SearchOption.AllDirectories);

            foreach (string dataFile in dataFiles)
            {
                FileStream fileStream = new FileStream(dataFile, FileMode.Open);
                string content = new StreamReader(fileStream).ReadToEnd();
                fileStream.Close();

                var fileRequest = KalkuliloServer.GetPostDataFileRequest(content, Enums.CsvFileDataType.Measurment.ToString());
                yield return fileRequest.SendWebRequest();

                if (!fileRequest.isNetworkError
                    && !fileRequest.isHttpError)
                {
                    // A file is deleted only after its upload succeeds, so a failed file stays for
                    // the next run.
                    File.Delete(dataFile);
                }
                else
                {
                    break;//jeżeli pojawił się błąd, to przerywanmy pętlę i spróbujemy za następnym razem
                }
            }

            string[] statsDataFiles = Directory.GetFiles(Application.persistentDataPath, "KalkuliloStats_*", SearchOption.AllDirectories);

            foreach (string dataFile in statsDataFiles)
            {
                FileStream fileStream = new FileStream(dataFile, FileMode.Open);
                string content = new StreamReader(fileStream).ReadToEnd();
                fileStream.Close();

                var fileRequest = KalkuliloServer.GetPostDataFileRequest(content, Enums.CsvFileDataType.LevelStatistics.ToString());
                yield return fileRequest.SendWebRequest();

                if (!fileRequest.isNetworkError
                    && !fileRequest.isHttpError)
                {
                    File.Delete(dataFile);
                }
                else
                {
                    break;//jeżeli pojawił się błąd, to przerywanmy pętlę i spróbujemy za następnym razem
                }
            }
        }
    }

    internal void SaveData()
    {
        Debug.Log("MeasurmentManager: SaveData");
        // Uses one file per local calendar day, with month and day not zero-padded; later saves on
        // the same day append to it.
        string path = Application.persistentDataPath + "/Kalkulilo_" + DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + ".csv";

        int allGatheredDataCount = allGatheredData.Count;
        bool firstLineIsHeader = false;
        // The header is written only when the file does not yet exist.
        if (!File.Exists(path))
        {
            firstLineIsHeader = true;
        }
        using (StreamWriter sw = new StreamWriter(path, true))
        {
            if (firstLineIsHeader)
            {
                sw.Write("Wersja gry" + ",");
                sw.Write("Data i godzina rozpoczecia lvl" + ",");
                sw.Write("id świata" + ",");
                sw.Write(" id lvlu" + ",");
                sw.Write(" id przeszkody" + ",");
                sw.Write(" id sesji" + ",");
                sw.Write("format na osi" + ",");
                sw.Write("ilosc wartosci" + ",");
                sw.Write("bonus" + ",");
                sw.Write("wartosc na wiezy" + ",");
                sw.Write("wskazana wartosc" + ",");
                sw.Write("korekta wysokosci" + ",");
                sw.Write("RT dotkniecie suwaka" + ",");
                sw.Write("RT puszczenie suwaka" + ",");
                sw.Write("RT ruch suwaka" + ",");
                sw.Write("RT poprawnej odpowiedzi" + ",");
                sw.Write("poprawnosc odpowiedzi" + ",");
                sw.Write(" czas gry" + ",");
                sw.Write(" Id profilu" + ",");
                sw.Write(" Szybkosc gry");
                sw.Write("\r\n");
            }

            for (int i = 0; i < allGatheredDataCount; i++)
            {
                sw.Write(allGatheredData[i].GetCSVLine());
                sw.Write("\r\n");
            }

            // Clearing after writing keeps the same rows from being written or sent twice.
            allGatheredData.Clear();
        }
        SaveStatisticsData();
    }

    /// <summary>
    /// Appends one row, the current statistics from LevelStatisticsManager, to the day's statistics
    /// file, and adds a header when the file is new.
    /// </summary>
    internal void SaveStatisticsData()
    {
        string path = Application.persistentDataPath + "/KalkuliloStats_" + DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + ".csv";

        bool firstLineIsHeader = false;
        if (!File.Exists(path))
        {
            firstLineIsHeader = true;
        }

        LevelStatisticsDTO levelStatistics = LevelStatisticsManager.instance.GetLevelStatistics();

        using (StreamWriter sw = new StreamWriter(path, true))
        {
            if (firstLineIsHeader)
            {
                sw.Write("Wersja gry" + ",");
                sw.Write(" Data i godzina rozpoczecia lvl" + ",");
                sw.Write("id profilu " + ",");
                sw.Write("id świata" + ",");
                sw.Write(" id lvlu" + ",");
                sw.Write(" zebrane supermonety" + ",");
                sw.Write(" zebrane monety" + ",");
                sw.Write(" czy wygrana" + ",");
                sw.Write(" stracone zycia" + ",");
                sw.Write(" zderzone przeszkody" + ",");
                sw.Write(" fps");

                sw.Write("\r\n");
            }

            sw.Write(levelStatistics.GetCSVLine());
            sw.Write("\r\n");

            allGatheredData.Clear();
        }
    }
}
