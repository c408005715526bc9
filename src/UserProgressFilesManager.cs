/*
 * Reads, writes and deletes one JSON text file per profile under Application.persistentDataPath,
 * named from the profile name and id. Loading returns a fresh UserProgress sized from
 * GameManager.instance when the file is missing or empty. Saving writes nothing when there are no
 * level states. Deleting logs when the file does not exist.
 */
using System.IO;
using UnityEngine;

public static class UserProgressFilesManager
{


    public static UserProgress LoadProfilProgress(Profil profil, int _numberOfStages, int _numberOfLevelPerStage)
    {
        UserProgress up;

        string json;

        string profilsPath = Application.persistentDataPath + "/";
        // E.g. name "p1" with id 2 gives "<persistentDataPath>/p1_2.txt"; save and delete build
        // the same path.
        string profilFile = profilsPath + profil.name + "_" + profil.profilId + ".txt";


        if (!File.Exists(profilFile))
        {
            return new UserProgress(GameManager.instance.numberOfStages, GameManager.instance.numberOfLevels);
        }

        StreamReader sr = new StreamReader(profilFile);
        json =sr.ReadToEnd();

        if (json == string.Empty)
        {
            sr.Close();
            return new UserProgress(GameManager.instance.numberOfStages, GameManager.instance.numberOfLevels);
        }

        // JsonUtility fills public and SerializeField fields from the text; fields absent from the
        // text keep their defaults.
        sr.Close();
        up = JsonUtility.FromJson<UserProgress>(json);

        return up;
    }



    public static void SaveProfilProgress(Profil profil, UserProgress up) //przeładowanie dla jednego
    {
        string profilsPath = Application.persistentDataPath + "/";

        Debug.Log("SaveAllProfiles " + profilsPath);

        string json;

        string profilFile = profilsPath + profil.name + "_" + profil.profilId + ".txt";

        // An object with no level states is not written, so any existing file stays as it was.
        if (up.lvlStates.Count == 0)
        {
            return;
        }


        json = JsonUtility.ToJson(up);
        // The false argument overwrites the file instead of appending.
        StreamWriter sw = new StreamWriter(profilFile, false);
        sw.Write(json);
        sw.Close();
    }

    public static void DeleteProfilFile(string profilName, int profilId)
    {
        string profilsPath = Application.persistentDataPath + "/";
        string profilFile = profilsPath + profilName + "_" + profilId + ".txt";


        if (File.Exists(profilFile))
        {
            File.Delete(profilFile);
            return;
        }

        Debug.Log("File: " + profilFile + " not exist");
    }
}
