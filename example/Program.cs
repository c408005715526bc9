// The host's part: registers the scene builders, loads the first scene, steps frames and reads typed
// commands, one a line: click PATH, set PATH VALUE, drag PATH X Y, press PATH, release PATH, key KEYCODE,
// mouse X Y [down|up [BUTTON]], scroll DELTA, inspect PATH MEMBER [VALUE], wait SECONDS, show, quit.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        StartServer(BuildConfiguration.instance.serverURL);
        Scenes.RegisterAll();
        Scenes.Start(args.Length > 0 ? args[0] : "MainMenu");
        Engine.Run(1f);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            try { Console.WriteLine(Command(line)); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is InvalidCastException) { Console.WriteLine("not understood: " + e.Message); }
        }
        if (!Engine.QuitRequested) Application.Quit();
    }

    /// <summary>Starts the server stand-in beside the game at the address the build configuration names (its host and port; the free
    /// build's server is the path /free there), unless one answers there already.</summary>
    static void StartServer(string url)
    {
        try { StatisticsServer.Create(new Uri(url).GetLeftPart(UriPartial.Authority)).StartAsync().Wait(); }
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
            case "press":
            case "release":
                var go = parts.Length > 1 ? Build.Find(parts[1]) : null;
                if (go == null) return "no object " + (parts.Length > 1 ? parts[1] : "");
                bool took = verb == "click" ? Engine.Click(go)
                    : verb == "set" ? Engine.SetValue(go, string.Join(" ", parts.Skip(2)))
                    : verb != "drag" ? Press(go, verb == "press")
                    : Engine.Drag(go, go.transform.position, go.transform.position + new Vector3(F(parts[2]), F(parts[3])), 20);
                result = took ? "ok" : parts[1] + " did not take it";
                break;
            case "key":
                if (!Enum.TryParse(parts[1], true, out KeyCode key)) return "no key " + parts[1];
                Engine.PressKey(key);
                result = "ok";
                break;
            case "mouse":
                Engine.Mouse(new Vector3(F(parts[1]), F(parts[2])), parts.Length > 3 ? (parts.Length > 4 ? int.Parse(parts[4]) : 0) : -1, parts.Length < 4 || parts[3] != "up");
                result = "ok";
                break;
            case "scroll":
                Engine.SetAxis("Mouse ScrollWheel", F(parts[1]));
                Engine.Step();
                Engine.SetAxis("Mouse ScrollWheel", 0f);
                result = "ok";
                break;
            case "inspect":
                return parts.Length < 3 ? "inspect PATH MEMBER [VALUE]" : Inspect(parts[1], parts[2], parts.Length > 3 ? string.Join(" ", parts.Skip(3)) : null);
            case "wait":
                Engine.Run(F(parts[1]));
                return "ok";
            case "show":
                return Show();
            case "quit":
                Application.Quit();
                return "bye";
            default:
                return "commands: click PATH, set PATH VALUE, drag PATH X Y, press PATH, release PATH, key KEYCODE, mouse X Y [down|up [BUTTON]], scroll DELTA, inspect PATH MEMBER [VALUE], wait SECONDS, show, quit";
        }
        Engine.Run(0.1f);
        return result;
    }

    /// <summary>A finger held down on an object, or lifted (pointer down or up on it); false if nothing took it.</summary>
    static bool Press(GameObject go, bool down)
    {
        var e = new UnityEngine.EventSystems.PointerEventData(null) { position = go.transform.position };
        return down ? UnityEngine.EventSystems.ExecuteEvents.Execute<UnityEngine.EventSystems.IPointerDownHandler>(go, e, (h, d) => h.OnPointerDown(e))
            : UnityEngine.EventSystems.ExecuteEvents.Execute<UnityEngine.EventSystems.IPointerUpHandler>(go, e, (h, d) => h.OnPointerUp(e));
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>The editor's inspector: reads a public member of a component on the object (or of the configuration asset in
    /// Resources of that name, when no object has it), sets it (a serialized field then gets OnValidate, as the inspector sends;
    /// an object reference takes an object the scene holds, by name), or calls a public method that takes no parameters.</summary>
    static string Inspect(string path, string member, string value)
    {
        var go = Build.Find(path);
        var asset = go == null ? typeof(Configuration).Assembly.GetType(path) : null;
        var targets = go != null ? go.GetComponents<Component>() : asset != null && typeof(Configuration).IsAssignableFrom(asset) ? new[] { Resources.Load(path, asset) } : null;
        if (targets == null) return "no object " + path;
        const BindingFlags pub = BindingFlags.Instance | BindingFlags.Public;
        foreach (var c in targets)
        {
            var f = c.GetType().GetField(member, pub);
            var p = f == null ? c.GetType().GetProperty(member, pub) : null;
            var type = f?.FieldType ?? p?.PropertyType;
            if (type == null)
            {
                var method = value == null ? c.GetType().GetMethod(member, pub, null, Type.EmptyTypes, null) : null;
                if (method == null) continue;
                try { method.Invoke(c, null); }
                catch (TargetInvocationException e) { return member + " failed: " + e.InnerException.Message; }
                Engine.Run(0.1f);
                return "ok";
            }
            if (value == null) return member + " = " + Text(f != null ? f.GetValue(c) : p.GetValue(c));
            object v = typeof(UnityEngine.Object).IsAssignableFrom(type) ? Reference(value, type)
                : type.IsEnum ? Enum.Parse(type, value, true) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (f != null) { f.SetValue(c, v); c.GetType().GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null); }
            else p.SetValue(c, v);
            Engine.Run(0.1f);
            return "ok";
        }
        return path + " has no " + member;
    }

    /// <summary>The object of that name in the scene, or its component of the type.</summary>
    static UnityEngine.Object Reference(string name, Type type)
    {
        var go = Build.Find(name) ?? throw new ArgumentException("no object " + name);
        return type == typeof(GameObject) ? go : go.GetComponent(type) ?? throw new ArgumentException(name + " has no " + type.Name);
    }

    static string Text(object v) => v is Vector2 a ? FormattableString.Invariant($"({a.x:0.##}, {a.y:0.##})")
        : v is Vector3 b ? FormattableString.Invariant($"({b.x:0.##}, {b.y:0.##}, {b.z:0.##})") : Convert.ToString(v, CultureInfo.InvariantCulture);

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
