// The host's part: registers the scene builders, loads the first scene, steps frames and reads typed
// commands, one a line: click PATH, set PATH VALUE, drag PATH X Y, key KEYCODE, wait SECONDS, show, quit.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        StartServer(BuildConfiguration.instance.serverURL);
        Scenes.RegisterAll();
        Engine.LoadScene(args.Length > 0 ? args[0] : "MainMenu");
        Engine.Run(1f);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            Console.WriteLine(Command(line));
        }
        if (!Engine.QuitRequested) Application.Quit();
    }

    /// <summary>Starts the server stand-in beside the game at the address the build configuration names, unless one answers there already.</summary>
    static void StartServer(string url)
    {
        try { StatisticsServer.Create(url).StartAsync().Wait(); }
        catch (Exception e) { Console.WriteLine("Server stand-in not started at " + url + ": " + e.GetBaseException().Message); }
    }

    /// <summary>Runs one typed command and the frames after it; returns what the player sees of it.</summary>
    public static string Command(string line)
    {
        var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = parts[0].ToLowerInvariant();
        string result;
        switch (verb)
        {
            case "click":
            case "set":
            case "drag":
                var go = parts.Length > 1 ? Build.Find(parts[1]) : null;
                if (go == null) return "no object " + (parts.Length > 1 ? parts[1] : "");
                bool took = verb == "click" ? Engine.Click(go)
                    : verb == "set" ? Engine.SetValue(go, string.Join(" ", parts.Skip(2)))
                    : Engine.Drag(go, go.transform.position, go.transform.position + new Vector3(F(parts[2]), F(parts[3])));
                result = took ? "ok" : parts[1] + " did not take it";
                break;
            case "key":
                if (!Enum.TryParse(parts[1], true, out KeyCode key)) return "no key " + parts[1];
                Engine.PressKey(key);
                result = "ok";
                break;
            case "wait":
                Engine.Run(F(parts[1]));
                return "ok";
            case "show":
                return Show();
            case "quit":
                Application.Quit();
                return "bye";
            default:
                return "commands: click PATH, set PATH VALUE, drag PATH X Y, key KEYCODE, wait SECONDS, show, quit";
        }
        Engine.Run(0.1f);
        return result;
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>The active texts and controls, with their paths.</summary>
    public static string Show()
    {
        var lines = UnityEngine.Object.FindObjectsOfType<Text>()
            .Where(t => t.text.Length > 0)
            .GroupBy(t => Build.PathOf(t.gameObject))
            .Select(g => "text   " + g.Key + " = " + string.Join(" ", g.Select(t => "\"" + t.text + "\"")))
            .Concat(UnityEngine.Object.FindObjectsOfType<Selectable>().Select(s => Control(s)))
            .ToList();
        return string.Join(Environment.NewLine, lines);
    }

    static string Control(Selectable s)
    {
        string kind = s is Button ? "button" : s is Toggle t ? "toggle " + (t.isOn ? "on " : "off") : s is Slider sl ? "slider " + sl.value : s is InputField f ? "input  \"" + f.text + "\"" : "control";
        return kind.PadRight(6) + " " + Build.PathOf(s.gameObject) + (s.interactable ? "" : " (not interactable)");
    }
}
