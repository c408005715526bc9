// Registers a builder for every scene the game loads; the order gives the build indices.
using UnityEngine;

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
}
