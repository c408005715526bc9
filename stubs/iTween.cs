// Stand-in for the iTween tweening library: only the calls src/ makes.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// There are only eight ease types here. iTween has many more, such as spring, bounce and
    /// elastic, in another order, so the numeric values differ.
    /// </summary>
    public enum EaseType { linear, easeInCubic, easeOutCubic, easeOutQuart, easeOutSine, easeInOutSine, easeOutExpo, easeInOutCirc }
    public enum LoopType { none, loop, pingPong }
    enum Kind { Value, MoveTo, MoveBy, RotateTo, ScaleTo, Punch }

    Hashtable args;
    Kind kind;
    string tweenName;
    EaseType ease;
    LoopType loop;
    float time, delay, elapsed;
    bool started, stopped, reverse;
    float[] from, to, prev;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Value);
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, Kind.MoveTo);
    public static void MoveTo(GameObject target, Vector3 position, float time) => MoveTo(target, Hash("position", position, "time", time));
    public static void MoveBy(GameObject target, Hashtable args) => Launch(target, args, Kind.MoveBy);
    public static void MoveBy(GameObject target, Vector3 amount, float time) => MoveBy(target, Hash("amount", amount, "time", time));
    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, Kind.RotateTo);
    public static void RotateTo(GameObject target, Vector3 rotation, float time) => RotateTo(target, Hash("rotation", rotation, "time", time));
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, Kind.ScaleTo);
    public static void PunchScale(GameObject target, Vector3 amount, float time) => Launch(target, Hash("amount", amount, "time", time), Kind.Punch);

    public static void StopByName(string name)
    {
        foreach (iTween t in Engine.LiveComponents(typeof(iTween), true)) if (t.tweenName == name) t.Stop();
    }

    public static void StopByName(GameObject target, string name)
    {
        foreach (var t in target.GetComponents<iTween>()) if (t.tweenName == name) t.Stop();
    }

    static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        var t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = new Hashtable();
        foreach (DictionaryEntry e in args)
            t.args[e.Key.ToString().ToLowerInvariant()] = e.Value is int || e.Value is double ? Convert.ToSingle(e.Value) : e.Value;
        t.tweenName = t.args["name"] as string;
        t.delay = t.Float("delay", 0f);
        t.ease = Parse(t.args["easetype"], EaseType.easeOutExpo);
        t.loop = Parse(t.args["looptype"], LoopType.none);
    }

    static T Parse<T>(object v, T def) where T : struct => v is T e ? e : v is string s ? Enum.Parse<T>(s, true) : def;
    float Float(string key, float def) => args[key] is float f ? f : def;
    bool Local => args["islocal"] is bool b && b;

    void Stop() { stopped = true; Destroy(this); }

    void Update()
    {
        if (args == null || stopped) return;
        float dt = args["ignoretimescale"] is bool u && u ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0f) { delay -= dt; return; }
        if (!started) Begin();
        elapsed += dt;
        float p = time <= 0f || elapsed >= time - 1e-4f ? 1f : elapsed / time;
        object value = Apply(reverse ? 1f - p : p);
        Send("onupdate", value);
        if (p < 1f) return;
        if (loop == LoopType.none) Stop();
        else { elapsed = 0f; if (loop == LoopType.pingPong) reverse = !reverse; }
        Send("oncomplete", null);
    }

    void Begin()
    {
        started = true;
        foreach (var t in GetComponents<iTween>())
            if (t != this && kind != Kind.Value && t.kind == kind && t.started) t.Stop();
        Vector3 cur;
        switch (kind)
        {
            case Kind.Value: from = Arr(args["from"]); to = Arr(args["to"]); break;
            case Kind.MoveTo:
                cur = Local ? transform.localPosition : transform.position;
                from = Arr(cur); to = Arr(Target(cur, "position")); break;
            case Kind.MoveBy: from = prev = new float[3]; to = Arr(Target(Vector3.zero, "amount")); break;
            case Kind.RotateTo:
                cur = Local ? transform.localRotation.eulerAngles : transform.eulerAngles;
                from = Arr(cur); to = Arr(Target(cur, "rotation"));
                for (int i = 0; i < 3; i++) to[i] = from[i] + (((to[i] - from[i]) % 360f + 540f) % 360f - 180f);
                break;
            case Kind.ScaleTo: from = Arr(transform.localScale); to = Arr(Target(transform.localScale, "scale")); break;
            case Kind.Punch: from = Arr(transform.localScale); to = Arr((Vector3)args["amount"]); break;
        }
        time = args["speed"] is float speed ? Vector3.Distance(Vec(from), Vec(to)) / speed : Float("time", 1f);
    }

    Vector3 Target(Vector3 cur, string key)
    {
        var v = args[key] is Vector3 t ? t : cur;
        return new Vector3(Float("x", v.x), Float("y", v.y), Float("z", v.z));
    }

    object Apply(float p)
    {
        float e = p >= 1f ? 1f : p <= 0f ? 0f : Ease(ease, p);
        var v = new float[from.Length];
        for (int i = 0; i < v.Length; i++)
            v[i] = kind == Kind.Punch ? from[i] + to[i] * Punch(p) : from[i] + (to[i] - from[i]) * e;
        switch (kind)
        {
            case Kind.Value:
                var f = args["from"];
                // Rect values are not handled here, though iTween's ValueTo also tweens Rect.
                return f is Vector2 ? new Vector2(v[0], v[1]) : f is Vector3 ? Vec(v) : f is Color ? new Color(v[0], v[1], v[2], v[3]) : (object)v[0];
            case Kind.MoveTo: if (Local) transform.localPosition = Vec(v); else transform.position = Vec(v); break;
            case Kind.MoveBy: transform.Translate(Vec(v) - Vec(prev)); prev = v; break;
            case Kind.RotateTo: if (Local) transform.localRotation = Quaternion.Euler(Vec(v)); else transform.eulerAngles = Vec(v); break;
            default: transform.localScale = Vec(v); break;
        }
        return null;
    }

    void Send(string key, object value)
    {
        // Only onupdate and oncomplete are sent, and oncomplete is sent with no argument. iTween
        // also has onstart and the onstartparams, onupdateparams and oncompleteparams keys, which
        // this stub ignores.
        if (!(args[key] is string method)) return;
        var target = args[key + "target"] as GameObject ?? gameObject;
        if (target) target.SendMessage(method, value);
    }

    static float[] Arr(object o) => o switch
    {
        Vector2 v => new[] { v.x, v.y },
        Vector3 v => new[] { v.x, v.y, v.z },
        Color c => new[] { c.r, c.g, c.b, c.a },
        _ => new[] { (float)o },
    };

    static Vector3 Vec(float[] v) => new Vector3(v[0], v[1], v[2]);

    static float Punch(float p) => p <= 0f || p >= 1f ? 0f : MathF.Pow(2f, -10f * p) * MathF.Sin(p * 2f * MathF.PI / 0.3f);

    static float Ease(EaseType type, float t) => type switch
    {
        EaseType.easeInCubic => t * t * t,
        EaseType.easeOutCubic => 1f - MathF.Pow(1f - t, 3f),
        EaseType.easeOutQuart => 1f - MathF.Pow(1f - t, 4f),
        EaseType.easeOutSine => MathF.Sin(t * MathF.PI / 2f),
        EaseType.easeInOutSine => (1f - MathF.Cos(t * MathF.PI)) / 2f,
        EaseType.easeOutExpo => 1f - MathF.Pow(2f, -10f * t),
        EaseType.easeInOutCirc => t < 0.5f ? (1f - MathF.Sqrt(1f - 4f * t * t)) / 2f : (MathF.Sqrt(1f - MathF.Pow(2f - 2f * t, 2f)) + 1f) / 2f,
        _ => t,
    };
}
