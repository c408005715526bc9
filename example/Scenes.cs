// Registers a builder for every scene the game loads; the order gives the build indices. Starts the game at a scene.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    public static void RegisterAll()
    {
        Engine.RegisterScene("MainMenu", MainMenuScene.Create);
        Engine.RegisterScene("StatisticsView", StatisticsScene.Create);
        LevelScene.Register();
        BossScene.Register();
        Engine.RegisterScene("MainMenu_konferencja", ConferenceScene.Create);
        ToolScenes.Register();
        EndlessScene.Register();
    }

    /// <summary>Loads the first scene. A level (W0n_LvlNN, W0n_Boss, W0n_Endless) is reached as a player reaches it: MainMenu
    /// comes up with the last profile (a new one unless the free build makes its own) and loads the level with GameManager.LoadLevel.</summary>
    public static void Start(string name)
    {
        var m = Regex.Match(name, @"^W0(\d)_(?:Lvl(\d\d)|(Boss)|Endless)$");
        if (!m.Success)
        {
            Engine.LoadScene(name);
            return;
        }
        if (BuildConfiguration.instance.buildType != Enums.BuildType.Free) LastProfile();
        Engine.LoadScene("MainMenu");
        Engine.Step();
        var type = m.Groups[2].Success ? Enums.LevelType.Normal : m.Groups[3].Success ? Enums.LevelType.Boss : Enums.LevelType.Endless;
        GameManager.instance.LoadLevel(int.Parse(m.Groups[1].Value) - 1, type == Enums.LevelType.Normal ? int.Parse(m.Groups[2].Value) - 1 : type == Enums.LevelType.Boss ? 11 : 12, type);
        while (SceneManager.GetActiveScene().name != name) Engine.Step();
    }

    /// <summary>Makes sure the menu selects a profile: the last one used, else a new one, saved as the profile panel saves it.</summary>
    static void LastProfile()
    {
        string path = Application.persistentDataPath + "/profiles.txt";
        string text = File.Exists(path) ? File.ReadAllText(path) : "";
        var all = text == "" ? new Profil[0] : JsonHelper.GetJsonArray<Profil>(text);
        if (all.Any(p => p.profilId == PlayerPrefs.GetInt("lastProfileId", -1))) return;
        int id = PlayerPrefs.GetInt("maxProfilId", 0) + 1;
        File.WriteAllText(path, JsonHelper.ArrayToJson(all.Append(new Profil(id, "Player", 1, 1, 2015, Enums.Gender.unknown)).ToArray()));
        PlayerPrefs.SetInt("maxProfilId", id);
        PlayerPrefs.SetInt("lastProfileId", id);
    }
}
