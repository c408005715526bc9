/*
 * Buffers text lines and writes them to a CSV file in Application.persistentDataPath.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Text;

public class DebugToCVS
{

    public List<String> data;

    public DebugToCVS()
    {
        data = new List<string>();
    }

    /// <summary>
    /// The file name has minute resolution and text is appended, so saves within the same minute
    /// add to one file.
    /// </summary>
    public void SaveAll()
    {
        var file = Application.persistentDataPath + "/" + DateTime.Now.Month + "-" + DateTime.Now.Day + " - " + DateTime.Now.Hour + "-" + DateTime.Now.Minute + "-id.csv";

        UnityEngine.Debug.Log("Statistic saved = " + file);
        StringBuilder csv = new StringBuilder();

        for (int i = 0; i < data.Count; i++)
        {
            csv.AppendLine(data[i]);
        }

        File.AppendAllText(file, csv.ToString());

    }


}
