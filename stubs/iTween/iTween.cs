// Stand-in for the iTween tweening plug-in: each tween is an iTween component on its target, run over frames by the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad,
        easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine,
        easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc,
        linear, spring,
        easeInBounce, easeOutBounce, easeInOutBounce,
        easeInBack, easeOutBack, easeInOutBack,
        easeInElastic, easeOutElastic, easeInOutElastic,
        punch
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    /// <summary>The arguments of every live tween; each holds "target", "type", "method" and "id".</summary>
    public static List<Hashtable> tweens = new List<Hashtable>();

    public string id;
    public string type;
    public string method;
    public EaseType easeType;
    public float time;
    public float delay;
    public LoopType loopType;
    public bool isRunning;
    public bool isPaused;
    public string _name;

    private Hashtable _args;
    private float _elapsed;
    private float _delayLeft;
    private bool _started;
    private bool _reverse;
    private bool _isLocal;
    private Vector3 _from;
    private Vector3 _to;
    private Vector3[] _path;
    private object _valueFrom;
    private object _valueTo;
    /// <summary>A value tween from a whole number to a whole number: its updates count in whole numbers (the game's counters take an int).</summary>
    private bool _wholeNumbers;
    private Vector3 _shakeOrigin;

    // Arguments

    /// <summary>Pairs of key and value into a table; keys are matched without regard to case.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("iTween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    /// <summary>Lower-cases the keys and turns every number into a float.</summary>
    private static Hashtable CleanArgs(Hashtable args)
    {
        Hashtable clean = new Hashtable(args.Count);
        foreach (DictionaryEntry e in args)
        {
            object value = e.Value;
            if (value is int || value is double || value is long || value is short || value is byte || value is decimal || value is uint)
            {
                value = Convert.ToSingle(value);
            }
            clean[e.Key.ToString().ToLowerInvariant()] = value;
        }
        return clean;
    }

    // Launching

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
    public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, "move", "from"); }
    public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, "move", "add"); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
    public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, "scale", "from"); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
    public static void RotateFrom(GameObject target, Hashtable args) { Launch(target, args, "rotate", "from"); }
    public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, "rotate", "add"); }
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotate", "by"); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake", "position"); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }

    /// <summary>Readies a game object for tweens by running an empty move on it.</summary>
    public static void Init(GameObject target)
    {
        MoveBy(target, Hash("amount", Vector3.zero, "time", 0f));
    }

    private static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        if (target == null || args == null)
        {
            return;
        }
        // A ValueTo whose from and to are both int reports whole numbers to its update callback in
        // this stub, where iTween cleans every number to a float and its callback gets floats.
        bool wholeNumbers = args["from"] is int && args["to"] is int;
        args = CleanArgs(args);
        args["type"] = type;
        args["method"] = method;
        args["target"] = target;
        args["id"] = Guid.NewGuid().ToString();
        tweens.Insert(0, args);
        iTween tween = target.AddComponent<iTween>();
        tween._wholeNumbers = wholeNumbers;
        tween.Setup(args);
    }

    private void Setup(Hashtable args)
    {
        _args = args;
        id = (string)args["id"];
        type = (string)args["type"];
        method = (string)args["method"];
        _name = args.Contains("name") ? args["name"] as string : null;
        // Only "time" sets the length here, where iTween, given a "speed" argument, works out the
        // time from the distance to cover.
        time = args.Contains("time") ? (float)args["time"] : 1f;
        delay = args.Contains("delay") ? (float)args["delay"] : 0f;
        easeType = ReadEnum(args["easetype"], EaseType.easeOutExpo);
        loopType = ReadEnum(args["looptype"], LoopType.none);
        _isLocal = args.Contains("islocal") && (bool)args["islocal"];
        _delayLeft = delay;
        if (method == "from")
        {
            // A "from" tween shows its start at once and runs back to where the object was.
            Prepare();
            Apply(0f);
        }
    }

    private static T ReadEnum<T>(object value, T fallback) where T : struct
    {
        if (value is T)
        {
            return (T)value;
        }
        T parsed;
        if (value is string && Enum.TryParse((string)value, true, out parsed))
        {
            return parsed;
        }
        return fallback;
    }

    // Running

    private void Update()
    {
        if (_args == null || isPaused)
        {
            return;
        }
        if (_delayLeft > 0f)
        {
            // Delay and progress always follow the scaled Time.deltaTime, where iTween's
            // "ignoretimescale" argument switches a tween to real time; that argument has no
            // effect here.
            _delayLeft -= Time.deltaTime;
            if (_delayLeft > 0f)
            {
                return;
            }
        }
        if (!_started)
        {
            Begin();
            if (_args == null)
            {
                return;
            }
        }
        _elapsed += Time.deltaTime;
        if (_elapsed >= time)
        {
            Apply(_reverse ? 0f : 1f);
            Callback("onupdate");
            Finish();
            return;
        }
        float t = _elapsed / time;
        Apply(_reverse ? 1f - t : t);
        Callback("onupdate");
    }

    private void Begin()
    {
        _started = true;
        isRunning = true;
        ConflictCheck();
        if (_args == null)
        {
            return;
        }
        Callback("onstart");
        if (method != "from")
        {
            Prepare();
        }
    }

    /// <summary>A newer move, scale, rotate or shake on the same object takes over from an older one.</summary>
    private void ConflictCheck()
    {
        if (type == "value" || type == "color")
        {
            return;
        }
        foreach (iTween other in GetComponents<iTween>())
        {
            if (other != this && other._args != null && other.type == type && other._started)
            {
                other.Dispose();
            }
        }
    }

    private void Finish()
    {
        Callback("oncomplete");
        if (_args == null)
        {
            return;
        }
        switch (loopType)
        {
            case LoopType.loop:
                _elapsed = 0f;
                Apply(0f);
                break;
            case LoopType.pingPong:
                _elapsed = 0f;
                _reverse = !_reverse;
                break;
            default:
                Dispose();
                break;
        }
    }

    private void Dispose()
    {
        isRunning = false;
        if (_args != null)
        {
            tweens.Remove(_args);
            _args = null;
        }
        Destroy(this);
    }

    private void OnDestroy()
    {
        if (_args != null)
        {
            tweens.Remove(_args);
            _args = null;
        }
    }

    /// <summary>Sends the named callback to its target ("...target", else this object), with "...params" or the value.</summary>
    private void Callback(string name)
    {
        if (_args == null || !_args.Contains(name))
        {
            return;
        }
        object handler = _args[name];
        object parameter = _args[name + "params"];
        if (name == "onupdate" && type == "value" && parameter == null)
        {
            parameter = CurrentValue();
        }
        Action action = handler as Action;
        if (action != null)
        {
            action();
            return;
        }
        Action<object> actionWithValue = handler as Action<object>;
        if (actionWithValue != null)
        {
            actionWithValue(parameter);
            return;
        }
        string message = handler as string;
        if (string.IsNullOrEmpty(message))
        {
            return;
        }
        GameObject receiver = _args[name + "target"] as GameObject ?? gameObject;
        if (receiver != null)
        {
            receiver.SendMessage(message, parameter, SendMessageOptions.DontRequireReceiver);
        }
    }

    // Values

    private Vector3 Current()
    {
        Transform t = transform;
        switch (type)
        {
            case "scale":
                return t.localScale;
            case "rotate":
                return _isLocal ? t.localEulerAngles : t.eulerAngles;
            default:
                return _isLocal ? t.localPosition : t.position;
        }
    }

    private void Set(Vector3 value)
    {
        Transform t = transform;
        switch (type)
        {
            case "scale":
                t.localScale = value;
                break;
            case "rotate":
                if (_isLocal)
                {
                    t.localEulerAngles = value;
                }
                else
                {
                    t.eulerAngles = value;
                }
                break;
            default:
                if (_isLocal)
                {
                    t.localPosition = value;
                }
                else
                {
                    t.position = value;
                }
                break;
        }
    }

    /// <summary>The end value named by the arguments: a vector, a transform, or single axes over the current value.</summary>
    private Vector3 Target(string key, Vector3 current)
    {
        object value = _args[key];
        if (value is Vector3)
        {
            return (Vector3)value;
        }
        Transform t = value as Transform;
        if (t != null)
        {
            switch (type)
            {
                case "scale":
                    return t.localScale;
                case "rotate":
                    return _isLocal ? t.localEulerAngles : t.eulerAngles;
                default:
                    return _isLocal ? t.localPosition : t.position;
            }
        }
        return Axes(current);
    }

    private Vector3 Axes(Vector3 baseValue)
    {
        if (_args.Contains("x")) baseValue.x = (float)_args["x"];
        if (_args.Contains("y")) baseValue.y = (float)_args["y"];
        if (_args.Contains("z")) baseValue.z = (float)_args["z"];
        return baseValue;
    }

    private Vector3 Amount()
    {
        if (_args["amount"] is Vector3)
        {
            return (Vector3)_args["amount"];
        }
        return Axes(Vector3.zero);
    }

    private void Prepare()
    {
        Vector3 current = Current();
        switch (type)
        {
            case "value":
                _valueFrom = _args["from"];
                _valueTo = _args["to"];
                return;
            case "shake":
                _shakeOrigin = current;
                return;
            case "color":
                PrepareColor();
                return;
        }
        switch (method)
        {
            case "to":
                _from = current;
                if (type == "move" && _args.Contains("path"))
                {
                    PreparePath(current);
                    return;
                }
                _to = Target(type == "move" ? "position" : type == "scale" ? "scale" : "rotation", current);
                if (type == "rotate")
                {
                    _to = new Vector3(_from.x + Mathf.DeltaAngle(_from.x, _to.x), _from.y + Mathf.DeltaAngle(_from.y, _to.y), _from.z + Mathf.DeltaAngle(_from.z, _to.z));
                }
                break;
            case "from":
                _to = current;
                _from = Target(type == "move" ? "position" : type == "scale" ? "scale" : "rotation", current);
                break;
            case "add":
                _from = current;
                _to = current + Amount();
                break;
            case "by":
                _from = current;
                // RotateBy counts whole turns; MoveBy moves in the object's own axes.
                _to = type == "rotate" ? current + Amount() * 360f : current + (_isLocal ? Amount() : transform.TransformDirection(Amount()));
                break;
        }
    }

    private void PreparePath(Vector3 current)
    {
        List<Vector3> points = new List<Vector3>();
        bool moveToPath = !_args.Contains("movetopath") || (bool)_args["movetopath"];
        if (moveToPath)
        {
            points.Add(current);
        }
        object path = _args["path"];
        if (path is Vector3[])
        {
            points.AddRange((Vector3[])path);
        }
        else if (path is Transform[])
        {
            foreach (Transform t in (Transform[])path)
            {
                points.Add(_isLocal ? t.localPosition : t.position);
            }
        }
        _path = points.Count > 0 ? points.ToArray() : new[] { current };
    }

    private void Apply(float t)
    {
        float eased = Ease(easeType, t);
        switch (type)
        {
            case "value":
                return;
            case "color":
                ApplyColor(eased);
                return;
            case "shake":
                ApplyShake(t);
                return;
        }
        if (_path != null)
        {
            Set(PointOnPath(_path, eased));
            return;
        }
        Set(Vector3.LerpUnclamped(_from, _to, eased));
    }

    private void ApplyShake(float t)
    {
        if (t >= 1f)
        {
            Set(_shakeOrigin);
            return;
        }
        Vector3 amount = Amount() * (1f - t);
        Set(_shakeOrigin + new Vector3(UnityEngine.Random.Range(-amount.x, amount.x), UnityEngine.Random.Range(-amount.y, amount.y), UnityEngine.Random.Range(-amount.z, amount.z)));
    }

    /// <summary>The value of a ValueTo at this point: a float, vector, colour or rect between "from" and "to".</summary>
    private object CurrentValue()
    {
        float t = time <= 0f ? 1f : Mathf.Clamp01(_elapsed / time);
        float eased = Ease(easeType, _reverse ? 1f - t : t);
        if (_valueFrom is float && _valueTo is float)
        {
            float value = Mathf.LerpUnclamped((float)_valueFrom, (float)_valueTo, eased);
            return _wholeNumbers ? (object)Mathf.RoundToInt(value) : value;
        }
        if (_valueFrom is Vector3 && _valueTo is Vector3)
        {
            return Vector3.LerpUnclamped((Vector3)_valueFrom, (Vector3)_valueTo, eased);
        }
        if (_valueFrom is Vector2 && _valueTo is Vector2)
        {
            Vector2 a = (Vector2)_valueFrom, b = (Vector2)_valueTo;
            return new Vector2(Mathf.LerpUnclamped(a.x, b.x, eased), Mathf.LerpUnclamped(a.y, b.y, eased));
        }
        if (_valueFrom is Color && _valueTo is Color)
        {
            Color a = (Color)_valueFrom, b = (Color)_valueTo;
            return new Color(Mathf.LerpUnclamped(a.r, b.r, eased), Mathf.LerpUnclamped(a.g, b.g, eased), Mathf.LerpUnclamped(a.b, b.b, eased), Mathf.LerpUnclamped(a.a, b.a, eased));
        }
        if (_valueFrom is Rect && _valueTo is Rect)
        {
            Rect a = (Rect)_valueFrom, b = (Rect)_valueTo;
            return new Rect(Mathf.LerpUnclamped(a.x, b.x, eased), Mathf.LerpUnclamped(a.y, b.y, eased), Mathf.LerpUnclamped(a.width, b.width, eased), Mathf.LerpUnclamped(a.height, b.height, eased));
        }
        return _valueTo;
    }

    /// <summary>A Catmull-Rom curve through every point of the path, by a fraction of the whole.</summary>
    private static Vector3 PointOnPath(Vector3[] points, float t)
    {
        if (points.Length == 1)
        {
            return points[0];
        }
        int sections = points.Length - 1;
        float scaled = Mathf.Clamp01(t) * sections;
        int i = Mathf.Min(Mathf.FloorToInt(scaled), sections - 1);
        float u = scaled - i;
        // The outer control points repeat the first and last path points, where iTween
        // extrapolates them beyond the ends, so the curve bends a little differently near both
        // ends.
        Vector3 p0 = points[Mathf.Max(i - 1, 0)];
        Vector3 p1 = points[i];
        Vector3 p2 = points[i + 1];
        Vector3 p3 = points[Mathf.Min(i + 2, points.Length - 1)];
        return 0.5f * ((-p0 + 3f * p1 - 3f * p2 + p3) * (u * u * u) + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (-p0 + p2) * u + 2f * p1);
    }

    /// <summary>Colour tweens (FadeTo, ColorTo) read and set the renderers' colours; see iTween.Color.cs.</summary>
    partial void PrepareColor();

    partial void ApplyColor(float t);

    // Per-frame helpers, called by the game each frame with a live target.

    /// <summary>Moves the object a step toward the position in the arguments, closing the gap over "time" seconds.</summary>
    public static void MoveUpdate(GameObject target, Hashtable args)
    {
        if (target == null || args == null)
        {
            return;
        }
        args = CleanArgs(args);
        bool isLocal = args.Contains("islocal") && (bool)args["islocal"];
        float duration = args.Contains("time") ? (float)args["time"] : 0.05f;
        Transform t = target.transform;
        Vector3 current = isLocal ? t.localPosition : t.position;
        Vector3 goal = current;
        if (args["position"] is Vector3)
        {
            goal = (Vector3)args["position"];
        }
        else if (args["position"] is Transform)
        {
            goal = isLocal ? ((Transform)args["position"]).localPosition : ((Transform)args["position"]).position;
        }
        if (args.Contains("x")) goal.x = (float)args["x"];
        if (args.Contains("y")) goal.y = (float)args["y"];
        if (args.Contains("z")) goal.z = (float)args["z"];
        Vector3 next = Vector3.Lerp(current, goal, Step(duration));
        if (isLocal)
        {
            t.localPosition = next;
        }
        else
        {
            t.position = next;
        }
    }

    /// <summary>Turns the object a step toward the angles, closing the gap over time seconds.</summary>
    public static void RotateUpdate(GameObject target, Vector3 rotation, float time)
    {
        if (target == null)
        {
            return;
        }
        Transform t = target.transform;
        Vector3 current = t.eulerAngles;
        float step = Step(time);
        t.eulerAngles = new Vector3(Mathf.LerpAngle(current.x, rotation.x, step), Mathf.LerpAngle(current.y, rotation.y, step), Mathf.LerpAngle(current.z, rotation.z, step));
    }

    private static float Step(float duration)
    {
        return duration <= 0f ? 1f : Mathf.Clamp01(Time.deltaTime / duration);
    }

    // Stopping

    /// <summary>Stops and removes every tween of the object.</summary>
    public static void Stop(GameObject target)
    {
        Stop(target, null, false);
    }

    public static void Stop(GameObject target, bool includechildren)
    {
        Stop(target, null, includechildren);
    }

    /// <summary>Stops the object's tweens of one type ("move", "rotate", "value"...).</summary>
    public static void Stop(GameObject target, string type)
    {
        Stop(target, type, false);
    }

    private static void Stop(GameObject target, string type, bool includechildren)
    {
        if (target == null)
        {
            return;
        }
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            // The type must match exactly and in case, where iTween compares the given string,
            // ignoring case, with the start of type plus method, so "move" or "moveto" both work
            // there but only "move" works here.
            if (type == null || tween.type == type)
            {
                tween.Dispose();
            }
        }
        if (includechildren)
        {
            foreach (Transform child in target.transform)
            {
                Stop(child.gameObject, type, true);
            }
        }
    }

    // Easing

    private static float Ease(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return -t * (t - 2f);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
            case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
            case EaseType.easeInQuart: return t * t * t * t;
            case EaseType.easeOutQuart: { float u = t - 1f; return 1f - u * u * u * u; }
            case EaseType.easeInOutQuart: { if (t < 0.5f) return 8f * t * t * t * t; float u = t - 1f; return 1f - 8f * u * u * u * u; }
            case EaseType.easeInQuint: return t * t * t * t * t;
            case EaseType.easeOutQuint: { float u = t - 1f; return 1f + u * u * u * u * u; }
            case EaseType.easeInOutQuint: { if (t < 0.5f) return 16f * t * t * t * t * t; float u = t - 1f; return 1f + 16f * u * u * u * u * u; }
            case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
            case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeInOutExpo:
                if (t <= 0f) return 0f;
                if (t >= 1f) return 1f;
                return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
            case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
            case EaseType.easeOutCirc: { float u = t - 1f; return Mathf.Sqrt(1f - u * u); }
            case EaseType.easeInOutCirc:
                return t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
            case EaseType.spring:
                return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
            case EaseType.easeInBounce: return 1f - Bounce(1f - t);
            case EaseType.easeOutBounce: return Bounce(t);
            case EaseType.easeInOutBounce: return t < 0.5f ? 0.5f * (1f - Bounce(1f - 2f * t)) : 0.5f * Bounce(2f * t - 1f) + 0.5f;
            case EaseType.easeInBack: { const float s = 1.70158f; return t * t * ((s + 1f) * t - s); }
            case EaseType.easeOutBack: { const float s = 1.70158f; float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
            case EaseType.easeInOutBack:
                {
                    const float s = 1.70158f * 1.525f;
                    float u = 2f * t;
                    if (u < 1f) return 0.5f * (u * u * ((s + 1f) * u - s));
                    u -= 2f;
                    return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
                }
            case EaseType.easeInElastic: return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * (2f * Mathf.PI) / 0.3f);
            case EaseType.easeOutElastic: return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
            case EaseType.easeInOutElastic:
                {
                    if (t <= 0f || t >= 1f) return t;
                    float u = 2f * t - 1f;
                    float wave = Mathf.Sin((u - 0.1125f) * (2f * Mathf.PI) / 0.45f);
                    return u < 0f ? -0.5f * Mathf.Pow(2f, 10f * u) * wave : Mathf.Pow(2f, -10f * u) * wave * 0.5f + 1f;
                }
            case EaseType.punch:
                return t <= 0f || t >= 1f ? 0f : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f);
            default: return t;
        }
    }

    private static float Bounce(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}
