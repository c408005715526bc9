// Helpers for the scene builders: objects, UI parts and blank fillers for references a scene leaves unset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Build
{
    /// <summary>A new object, under parent when one is given.</summary>
    public static GameObject Go(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A new UI object (with a RectTransform).</summary>
    public static GameObject Ui(string name, Transform parent)
    {
        var go = Go(name, parent);
        go.AddComponent<RectTransform>();
        return go;
    }

    public static T Node<T>(string name, Transform parent = null) where T : Component => Go(name, parent).AddComponent<T>();
    public static T UiNode<T>(string name, Transform parent) where T : Component => Ui(name, parent).AddComponent<T>();

    public static Text Label(string name, Transform parent, string text = "")
    {
        var t = UiNode<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>A button whose click runs the action (a runtime listener: scene objects only, Instantiate drops it).</summary>
    public static Button Button(string name, Transform parent, UnityAction onClick = null)
    {
        var go = Ui(name, parent);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>A button whose click calls target.method(argument), kept when the button is copied.</summary>
    public static Button Button(string name, Transform parent, UnityEngine.Object target, string method, object argument = null)
    {
        var b = Button(name, parent);
        Engine.Wire(b.onClick, target, method, argument);
        return b;
    }

    public static Toggle Toggle(string name, Transform parent, UnityEngine.Object target = null, string method = null)
    {
        var t = UiNode<Toggle>(name, parent);
        if (target != null) Engine.Wire(t.onValueChanged, target, method);
        return t;
    }

    public static Slider Slider(string name, Transform parent, float min, float max, bool whole, UnityEngine.Object target = null, string method = null)
    {
        var s = UiNode<Slider>(name, parent);
        s.minValue = min; s.maxValue = max; s.wholeNumbers = whole;
        if (target != null) Engine.Wire(s.onValueChanged, target, method);
        return s;
    }

    public static CanvasGroup Panel(string name, Transform parent, bool active = true)
    {
        var cg = UiNode<CanvasGroup>(name, parent);
        cg.gameObject.SetActive(active);
        return cg;
    }

    /// <summary>Sets a private serialized field, as the scene file does.</summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    public static Sprite Sprite(int width = 100, int height = 100) =>
        UnityEngine.Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));

    /// <summary>Fills every serialized reference the builder left unset with a new blank child object (or blank asset) of the field's type.</summary>
    public static T Fill<T>(T component) where T : Component
    {
        for (var type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                var value = f.GetValue(component);
                if (value is UnityEngine.Object o && o) continue;
                if (value != null && !(value is UnityEngine.Object)) continue;
                var blank = Blank(f.FieldType, f.Name, component.transform);
                if (blank != null) f.SetValue(component, blank);
            }
        return component;
    }

    static object Blank(Type type, string name, Transform parent)
    {
        bool ui = parent is RectTransform;
        if (type == typeof(GameObject)) return ui ? Ui(name, parent) : Go(name, parent);
        if (type == typeof(Transform)) return Go(name, parent).transform;
        if (type == typeof(RectTransform)) return Ui(name, parent).GetComponent<RectTransform>();
        if (type == typeof(UnityEngine.Sprite)) return Sprite();
        if (type.IsAbstract || type.Assembly != typeof(GameObject).Assembly) return null;
        if (typeof(Component).IsAssignableFrom(type)) return (ui ? Ui(name, parent) : Go(name, parent)).AddComponent(type);
        if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
        var ctor = type.GetConstructor(Type.EmptyTypes);
        return ctor != null && typeof(UnityEngine.Object).IsAssignableFrom(type) ? ctor.Invoke(null) : null;
    }

    /// <summary>Finds an active object by its name, or by names along its path in order ("SettingsPanel/Close"), the object's own name last.</summary>
    public static GameObject Find(string path)
    {
        var wanted = path.Split('/');
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g =>
        {
            var names = PathOf(g).Split('/');
            if (names[names.Length - 1] != wanted[wanted.Length - 1]) return false;
            int i = 0;
            foreach (var n in names) if (i < wanted.Length && n == wanted[i]) i++;
            return i == wanted.Length;
        });
    }

    public static string PathOf(GameObject go)
    {
        var names = new List<string>();
        for (var t = go.transform; t != null; t = t.parent) names.Insert(0, t.name);
        return string.Join("/", names);
    }
}
