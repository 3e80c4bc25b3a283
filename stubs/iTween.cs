// Stand-in for the iTween library (global iTween): tween components that move, scale, rotate, punch or count values on the game's time and call back by method name.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack,
        easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
    }

    public enum LoopType { none, loop, pingPong }

    static readonly List<iTween> tweens = new List<iTween>();

    public string type, method;
    public EaseType easeType;
    public float time, delay;
    public LoopType loopType;
    public bool isRunning;

    Hashtable tweenArguments;
    float runningTime, percentage, delayLeft;
    bool started, loop, reverse, useRealTime, isLocal;
    // from, to, and (for values and MoveBy) the last applied amount
    Vector3[] vector3s = new Vector3[3];
    Color[] colors = new Color[2];

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashTable = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2)
            hashTable.Add(args[i], args[i + 1]);
        return hashTable;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
            return;
        }
        args["type"] = "value";
        object from = args["from"];
        // iTween's ValueTo also interpolates Rect values. In this stub a Rect "from" leaves method
        // null, so ValueTo logs the error and returns without launching a tween.
        args["method"] = from is Vector2 ? "vector2" : from is Vector3 ? "vector3" : from is Color ? "color" : from is float ? "float" : null;
        if (args["method"] == null || args["to"].GetType() != from.GetType())
        {
            Debug.LogError("iTween Error: ValueTo() only works with interpolating float, Vector2, Vector3 or Color of the same type.");
            return;
        }
        if (!args.Contains("easetype"))
            args.Add("easetype", EaseType.linear);
        Launch(target, args);
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (args["position"] is Transform)
            args["position"] = ((Transform)args["position"]).position;
        args["type"] = "move";
        args["method"] = "to";
        Launch(target, args);
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        args["type"] = "move";
        args["method"] = "by";
        Launch(target, args);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (args["scale"] is Transform)
            args["scale"] = ((Transform)args["scale"]).localScale;
        args["type"] = "scale";
        args["method"] = "to";
        Launch(target, args);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (args["rotation"] is Transform)
            args["rotation"] = ((Transform)args["rotation"]).eulerAngles;
        args["type"] = "rotate";
        args["method"] = "to";
        Launch(target, args);
    }

    public static void PunchScale(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        args["type"] = "punch";
        args["method"] = "scale";
        args["easetype"] = EaseType.punch;
        Launch(target, args);
    }

    public static void Stop()
    {
        foreach (iTween item in tweens.ToArray())
            item.Dispose();
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween item in target.GetComponents<iTween>())
            item.Dispose();
    }

    static void Launch(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.Setup(args);
        tweens.Add(tween);
    }

    // Ints and doubles become floats and keys become lower case.
    static Hashtable CleanArgs(Hashtable args)
    {
        Hashtable clean = new Hashtable(args.Count);
        foreach (DictionaryEntry item in args)
        {
            object value = item.Value;
            if (value is int) value = (float)(int)value;
            if (value is double) value = (float)(double)value;
            clean[item.Key.ToString().ToLower()] = value;
        }
        return clean;
    }

    void Setup(Hashtable args)
    {
        tweenArguments = args;
        type = (string)args["type"];
        method = (string)args["method"];
        // iTween lets a "speed" argument replace time for move, scale and rotate tweens, with time
        // set to the distance between start and target divided by speed. This stub ignores
        // "speed", so such a tween runs for the given time, or 1 second by default.
        time = args.Contains("time") ? (float)args["time"] : 1f;
        delay = args.Contains("delay") ? (float)args["delay"] : 0f;
        delayLeft = delay;
        useRealTime = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
        isLocal = args.Contains("islocal") && (bool)args["islocal"];
        easeType = ParseEnum(args["easetype"], EaseType.easeOutExpo);
        loopType = ParseEnum(args["looptype"], LoopType.none);
    }

    static T ParseEnum<T>(object value, T defaultValue) where T : struct
    {
        if (value is T)
            return (T)value;
        T parsed;
        if (value is string && Enum.TryParse((string)value, true, out parsed))
            return parsed;
        if (value != null)
            Debug.LogWarning("iTween: Unsupported " + typeof(T).Name + " supplied! Default will be used.");
        return defaultValue;
    }

    void Start()
    {
        if (delay <= 0f)
            TweenStart();
    }

    void Update()
    {
        float deltaTime = useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!isRunning)
        {
            if (!started && tweenArguments != null)
            {
                delayLeft -= deltaTime;
                if (delayLeft <= 0f)
                    TweenStart();
            }
            return;
        }
        if (reverse ? percentage > 0f : percentage < 1f)
        {
            Apply();
            CallBack("onupdate");
            runningTime += deltaTime;
            percentage = time > 0f ? runningTime / time : 1f;
            if (reverse)
                percentage = 1f - percentage;
        }
        else
        {
            TweenComplete();
        }
    }

    void OnDestroy()
    {
        tweens.Remove(this);
    }

    void TweenStart()
    {
        started = true;
        CallBack("onstart");
        if (!loop)
        {
            if (ConflictCheck())
                return;
            GenerateTargets();
        }
        runningTime = 0f;
        percentage = reverse ? 1f : 0f;
        isRunning = true;
    }

    void TweenComplete()
    {
        isRunning = false;
        percentage = percentage > 0.5f ? 1f : 0f;
        Apply();
        if (type == "value")
            CallBack("onupdate");
        if (loopType == LoopType.none)
        {
            Dispose();
        }
        else
        {
            if (loopType == LoopType.pingPong)
                reverse = !reverse;
            else
                percentage = 0f;
            runningTime = 0f;
            if (loopType == LoopType.loop)
                Apply();
            loop = true;
            started = false;
            delayLeft = delay;
            if (delay <= 0f)
                TweenStart();
        }
        CallBack("oncomplete");
    }

    // A newer tween of the same kind replaces a running one; an identical one is dropped instead.
    bool ConflictCheck()
    {
        foreach (iTween item in GetComponents<iTween>())
        {
            // iTween's conflict check ends the whole scan when it meets a value tween, or a
            // running tween of the same type with a different method. This loop only skips those
            // components and keeps checking the rest.
            if (item == this || item.type == "value" || !item.isRunning || item.type != type || item.method != method)
                continue;
            bool same = item.tweenArguments.Count == tweenArguments.Count;
            foreach (DictionaryEntry arg in tweenArguments)
                if (!item.tweenArguments.Contains(arg.Key) || !Equals(item.tweenArguments[arg.Key], arg.Value))
                    same = false;
            if (same)
            {
                Dispose();
                return true;
            }
            item.Dispose();
        }
        return false;
    }

    void GenerateTargets()
    {
        Hashtable args = tweenArguments;
        switch (type)
        {
            case "value":
                if (method == "color")
                {
                    colors[0] = (Color)args["from"];
                    colors[1] = (Color)args["to"];
                }
                else
                {
                    vector3s[0] = ToVector3(args["from"]);
                    vector3s[1] = ToVector3(args["to"]);
                }
                break;
            case "move":
                if (method == "to")
                {
                    vector3s[0] = vector3s[1] = isLocal ? transform.localPosition : transform.position;
                    if (args.Contains("position"))
                        vector3s[1] = (Vector3)args["position"];
                    else
                        vector3s[1] = Axes(args, vector3s[1]);
                }
                else
                {
                    vector3s[0] = Vector3.zero;
                    vector3s[1] = args.Contains("amount") ? (Vector3)args["amount"] : Axes(args, Vector3.zero);
                    vector3s[2] = Vector3.zero;
                }
                break;
            case "scale":
                vector3s[0] = vector3s[1] = transform.localScale;
                vector3s[1] = args.Contains("scale") ? (Vector3)args["scale"] : Axes(args, vector3s[1]);
                break;
            case "rotate":
                vector3s[0] = vector3s[1] = isLocal ? transform.localEulerAngles : transform.eulerAngles;
                vector3s[1] = args.Contains("rotation") ? (Vector3)args["rotation"] : Axes(args, vector3s[1]);
                vector3s[1] = new Vector3(Clerp(vector3s[0].x, vector3s[1].x, 1), Clerp(vector3s[0].y, vector3s[1].y, 1), Clerp(vector3s[0].z, vector3s[1].z, 1));
                break;
            case "punch":
                vector3s[0] = transform.localScale;
                vector3s[1] = args.Contains("amount") ? (Vector3)args["amount"] : Axes(args, Vector3.zero);
                break;
        }
    }

    static Vector3 Axes(Hashtable args, Vector3 v)
    {
        if (args.Contains("x")) v.x = (float)args["x"];
        if (args.Contains("y")) v.y = (float)args["y"];
        if (args.Contains("z")) v.z = (float)args["z"];
        return v;
    }

    static Vector3 ToVector3(object value)
    {
        if (value is float) return new Vector3((float)value, 0f, 0f);
        if (value is Vector2) return (Vector2)value;
        return (Vector3)value;
    }

    void Apply()
    {
        float e = type == "punch" ? percentage : Ease(easeType, percentage);
        Vector3 current = vector3s[0] + (vector3s[1] - vector3s[0]) * e;
        switch (type)
        {
            case "value":
                object value;
                if (method == "color")
                    value = new Color(colors[0].r + (colors[1].r - colors[0].r) * e, colors[0].g + (colors[1].g - colors[0].g) * e,
                        colors[0].b + (colors[1].b - colors[0].b) * e, colors[0].a + (colors[1].a - colors[0].a) * e);
                else if (method == "float")
                    value = current.x;
                else if (method == "vector2")
                    value = new Vector2(current.x, current.y);
                else
                    value = current;
                tweenArguments["onupdateparams"] = value;
                break;
            case "move":
                if (method == "by")
                {
                    // This stub always moves along the object's own axes. iTween's MoveBy reads a
                    // "space" argument, local by default, and can move in world space; here that
                    // argument is ignored.
                    transform.position += transform.rotation * (current - vector3s[2]);
                    vector3s[2] = current;
                }
                else if (isLocal)
                    transform.localPosition = current;
                else
                    transform.position = current;
                break;
            case "scale":
                transform.localScale = current;
                break;
            case "rotate":
                if (isLocal)
                    transform.localEulerAngles = current;
                else
                    transform.eulerAngles = current;
                break;
            case "punch":
                Vector3 a = vector3s[1];
                transform.localScale = vector3s[0] + new Vector3(Math.Sign(a.x) * Punch(Mathf.Abs(a.x), percentage),
                    Math.Sign(a.y) * Punch(Mathf.Abs(a.y), percentage), Math.Sign(a.z) * Punch(Mathf.Abs(a.z), percentage));
                break;
        }
    }

    // Sends the named callback to the callback target (default: the tweened object) with the "<callback>params" value.
    void CallBack(string callbackType)
    {
        string methodName = tweenArguments[callbackType] as string;
        if (methodName == null)
            return;
        GameObject target = tweenArguments[callbackType + "target"] as GameObject ?? gameObject;
        target.SendMessage(methodName, tweenArguments[callbackType + "params"], SendMessageOptions.DontRequireReceiver);
    }

    void Dispose()
    {
        isRunning = false;
        started = true;
        tweens.Remove(this);
        Destroy(this);
    }

    static float Clerp(float start, float end, float value)
    {
        float min = 0f, max = 360f, half = Mathf.Abs((max - min) * 0.5f);
        float diff;
        if ((end - start) < -half)
            diff = ((max - start) + end) * value;
        else if ((end - start) > half)
            diff = -((max - end) + start) * value;
        else
            diff = (end - start) * value;
        return start + diff;
    }

    static float Punch(float amplitude, float value)
    {
        if (value == 0f || value == 1f)
            return 0f;
        float period = 0.3f;
        float s = period / (2f * Mathf.PI) * Mathf.Asin(0f);
        return amplitude * Mathf.Pow(2f, -10f * value) * Mathf.Sin((value - s) * (2f * Mathf.PI) / period);
    }

    // Eased progress for t in [0, 1]: 0 at the start, 1 at the end (back, elastic and spring overshoot).
    static float Ease(EaseType ease, float t)
    {
        const float s = 1.70158f, p = 0.3f;
        float v;
        switch (ease)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return -t * (t - 2f);
            case EaseType.easeInOutQuad: v = t * 2f; return v < 1f ? 0.5f * v * v : -0.5f * ((v - 1f) * (v - 3f) - 1f);
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: v = t - 1f; return v * v * v + 1f;
            case EaseType.easeInOutCubic: v = t * 2f; return v < 1f ? 0.5f * v * v * v : 0.5f * ((v - 2f) * (v - 2f) * (v - 2f) + 2f);
            case EaseType.easeInQuart: return t * t * t * t;
            case EaseType.easeOutQuart: v = t - 1f; return -(v * v * v * v - 1f);
            case EaseType.easeInOutQuart: v = t * 2f; return v < 1f ? 0.5f * v * v * v * v : -0.5f * (Mathf.Pow(v - 2f, 4f) - 2f);
            case EaseType.easeInQuint: return Mathf.Pow(t, 5f);
            case EaseType.easeOutQuint: return Mathf.Pow(t - 1f, 5f) + 1f;
            case EaseType.easeInOutQuint: v = t * 2f; return v < 1f ? 0.5f * Mathf.Pow(v, 5f) : 0.5f * (Mathf.Pow(v - 2f, 5f) + 2f);
            case EaseType.easeInSine: return -Mathf.Cos(t * (Mathf.PI * 0.5f)) + 1f;
            case EaseType.easeOutSine: return Mathf.Sin(t * (Mathf.PI * 0.5f));
            case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
            case EaseType.easeInExpo: return Mathf.Pow(2f, 10f * (t - 1f));
            case EaseType.easeOutExpo: return -Mathf.Pow(2f, -10f * t) + 1f;
            case EaseType.easeInOutExpo: v = t * 2f; return v < 1f ? 0.5f * Mathf.Pow(2f, 10f * (v - 1f)) : 0.5f * (-Mathf.Pow(2f, -10f * (v - 1f)) + 2f);
            case EaseType.easeInCirc: return -(Mathf.Sqrt(1f - t * t) - 1f);
            case EaseType.easeOutCirc: v = t - 1f; return Mathf.Sqrt(1f - v * v);
            case EaseType.easeInOutCirc: v = t * 2f; return v < 1f ? -0.5f * (Mathf.Sqrt(1f - v * v) - 1f) : 0.5f * (Mathf.Sqrt(1f - (v - 2f) * (v - 2f)) + 1f);
            case EaseType.spring:
                v = Mathf.Clamp01(t);
                return (Mathf.Sin(v * Mathf.PI * (0.2f + 2.5f * v * v * v)) * Mathf.Pow(1f - v, 2.2f) + v) * (1f + (1.2f * (1f - v)));
            case EaseType.easeInBounce: return 1f - Ease(EaseType.easeOutBounce, 1f - t);
            case EaseType.easeOutBounce:
                if (t < 1f / 2.75f) return 7.5625f * t * t;
                if (t < 2f / 2.75f) { v = t - 1.5f / 2.75f; return 7.5625f * v * v + 0.75f; }
                if (t < 2.5f / 2.75f) { v = t - 2.25f / 2.75f; return 7.5625f * v * v + 0.9375f; }
                v = t - 2.625f / 2.75f; return 7.5625f * v * v + 0.984375f;
            case EaseType.easeInOutBounce:
                return t < 0.5f ? Ease(EaseType.easeInBounce, t * 2f) * 0.5f : Ease(EaseType.easeOutBounce, t * 2f - 1f) * 0.5f + 0.5f;
            case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
            case EaseType.easeOutBack: v = t - 1f; return v * v * ((s + 1f) * v + s) + 1f;
            case EaseType.easeInOutBack:
                v = t * 2f;
                return v < 1f ? 0.5f * (v * v * ((s * 1.525f + 1f) * v - s * 1.525f)) : 0.5f * ((v - 2f) * (v - 2f) * ((s * 1.525f + 1f) * (v - 2f) + s * 1.525f) + 2f);
            case EaseType.easeInElastic:
                if (t == 0f || t == 1f) return t;
                v = t - 1f; return -(Mathf.Pow(2f, 10f * v) * Mathf.Sin((v - p / 4f) * (2f * Mathf.PI) / p));
            case EaseType.easeOutElastic:
                if (t == 0f || t == 1f) return t;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - p / 4f) * (2f * Mathf.PI) / p) + 1f;
            // iTween's easeInOutElastic uses a period of 0.45 (0.3 × 1.5), but this case reuses p
            // = 0.3, so it oscillates faster and its phase offset p / 4 is 0.075 instead of
            // 0.1125.
            case EaseType.easeInOutElastic:
                if (t == 0f) return 0f;
                v = t * 2f;
                if (v == 2f) return 1f;
                v -= 1f;
                return v < 0f ? -0.5f * (Mathf.Pow(2f, 10f * v) * Mathf.Sin((v - p / 4f) * (2f * Mathf.PI) / p))
                    : Mathf.Pow(2f, -10f * v) * Mathf.Sin((v - p / 4f) * (2f * Mathf.PI) / p) * 0.5f + 1f;
            default: return t;
        }
    }
}
