// Stand-in for the iTween plug-in (not iTween): only the members the game uses. Each tween is an iTween component on the
// tweened object that eases its position, scale, rotation, UI colour or a value over frames, after its delay, with its loop
// type, and sends the onupdate/oncomplete methods by name.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only these twelve curves exist in this stub. iTween itself has more, such as easeInQuad,
    /// easeInOutBack and punch, and a string easetype naming one of them falls back to easeOutExpo
    /// here.
    /// </summary>
    public enum EaseType { linear, spring, easeInSine, easeOutSine, easeInOutSine, easeOutCubic, easeInOutCubic, easeOutQuint, easeOutExpo, easeInOutExpo, easeOutBack, easeOutBounce }

    public enum LoopType { none, loop, pingPong }

    // One animated thing: how to read and write it, and its start and end values.
    private class Channel
    {
        public Func<float[]> Get;
        public Action<float[]> Set;
        public float[] From;
        public float[] To;
    }

    private string _type;             // "move", "scale", "rotate", "color" or "value" (the names Stop(target, type) takes)
    private Hashtable _args;          // the caller's arguments, keys in lower case
    private bool _isFrom;             // *From: the arguments give the start, the current state is the end
    private bool _isAdd;              // RotateAdd: the arguments are amounts added to the current state
    private List<Channel> _channels = new List<Channel>();
    private Type _valueType;          // ValueTo: the type of "from"/"to", sent to onupdate
    private float _time;
    private float _delay;
    private EaseType _ease;
    private LoopType _loop;
    private bool _ignoreTimeScale;
    private float _elapsed;
    private bool _started;
    private bool _backwards;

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

    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
    public static void MoveFrom(GameObject target, Vector3 position, float time) { MoveFrom(target, Hash("position", position, "time", time)); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void ScaleFrom(GameObject target, Vector3 scale, float time) { ScaleFrom(target, Hash("scale", scale, "time", time)); }
    public static void FadeFrom(GameObject target, float alpha, float time) { ColorFrom(target, Hash("a", alpha, "time", time)); }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args, false, false); }
    public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, "move", args, true, false); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args, false, false); }
    public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, "scale", args, true, false); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, "rotate", args, false, false); }
    public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, "rotate", args, false, true); }
    public static void ColorTo(GameObject target, Hashtable args) { Launch(target, "color", args, false, false); }
    public static void ColorFrom(GameObject target, Hashtable args) { Launch(target, "color", args, true, false); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, "value", args, false, false); }

    /// <summary>Fades the object's graphics from the "alpha" argument to their current alpha.</summary>
    public static void FadeFrom(GameObject target, Hashtable args)
    {
        Hashtable color = new Hashtable(args);
        color["a"] = args["alpha"];
        ColorFrom(target, color);
    }

    /// <summary>Stops (and removes) every tween running on the object.</summary>
    public static void Stop(GameObject target)
    {
        Stop(target, null);
    }

    /// <summary>Stops the object's tweens of one type: "move", "scale", "rotate", "color" or "value".</summary>
    public static void Stop(GameObject target, string type)
    {
        if (target == null)
        {
            return;
        }
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            if (type == null || string.Equals(tween._type, type, StringComparison.OrdinalIgnoreCase))
            {
                tween.Finish();
            }
        }
    }

    private static void Launch(GameObject target, string type, Hashtable args, bool isFrom, bool isAdd)
    {
        if (target == null || args == null)
        {
            return;
        }
        iTween tween = target.AddComponent<iTween>();
        tween.Setup(type, args, isFrom, isAdd);
    }

    private void Setup(string type, Hashtable args, bool isFrom, bool isAdd)
    {
        _type = type;
        _isFrom = isFrom;
        _isAdd = isAdd;
        // Only the keys read in this class take effect. iTween arguments such as speed, path or
        // orienttotarget are ignored, so a tween given a speed still runs for its time, which
        // defaults to 1 second.
        _args = new Hashtable();
        foreach (DictionaryEntry entry in args)
        {
            _args[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
        }
        _time = Number("time", 1f);
        _delay = Number("delay", 0f);
        _ease = EaseType.easeOutExpo;
        if (_args["easetype"] is EaseType ease)
        {
            _ease = ease;
        }
        else if (_args["easetype"] is string easeName && !Enum.TryParse(easeName, true, out _ease))
        {
            _ease = EaseType.easeOutExpo;
        }
        _loop = _args["looptype"] is LoopType loop ? loop
            : (_args["looptype"] is string loopName && Enum.TryParse(loopName, true, out LoopType parsed) ? parsed : LoopType.none);
        _ignoreTimeScale = _args["ignoretimescale"] is bool ignore && ignore;
        BuildChannels();
        if (_type == "value")
        {
            _valueType = _args["from"] != null ? _args["from"].GetType() : typeof(float);
            _channels[0].From = Pack(_args["from"]);
            _channels[0].To = Pack(_args["to"]);
        }
        else if (_isFrom)
        {
            // The object jumps to the given start now and eases back to where it was.
            foreach (Channel channel in _channels)
            {
                channel.To = channel.Get();
                channel.From = EndFrom(channel.To);
                channel.Set(channel.From);
            }
        }
    }

    private void BuildChannels()
    {
        Transform t = transform;
        bool isLocal = _args["islocal"] is bool local && local;
        switch (_type)
        {
            case "move":
                RectTransform rect = _args["isrect"] is bool isRect && isRect ? GetComponent<RectTransform>() : null;
                if (rect != null)
                {
                    AddChannel(() => V(rect.anchoredPosition), v => rect.anchoredPosition = new Vector2(v[0], v[1]));
                }
                else if (isLocal)
                {
                    AddChannel(() => V(t.localPosition), v => t.localPosition = new Vector3(v[0], v[1], v[2]));
                }
                else
                {
                    AddChannel(() => V(t.position), v => t.position = new Vector3(v[0], v[1], v[2]));
                }
                break;
            case "scale":
                AddChannel(() => V(t.localScale), v => t.localScale = new Vector3(v[0], v[1], v[2]));
                break;
            case "rotate":
                if (isLocal)
                {
                    AddChannel(() => V(t.localEulerAngles), v => t.localEulerAngles = new Vector3(v[0], v[1], v[2]));
                }
                else
                {
                    AddChannel(() => V(t.eulerAngles), v => t.eulerAngles = new Vector3(v[0], v[1], v[2]));
                }
                break;
            case "color":
                bool children = !(_args["includechildren"] is bool include) || include;
                // Only UI Graphic colours are tweened in this stub. iTween's colour and fade
                // tweens also act on renderer materials, GUITexture, GUIText and lights; here
                // those give no channel and nothing changes.
                Graphic[] graphics = children ? GetComponentsInChildren<Graphic>() : new[] { GetComponent<Graphic>() };
                foreach (Graphic graphic in graphics)
                {
                    if (graphic != null)
                    {
                        Graphic g = graphic;
                        AddChannel(() => new[] { g.color.r, g.color.g, g.color.b, g.color.a }, v => g.color = new Color(v[0], v[1], v[2], v[3]));
                    }
                }
                break;
            default:
                AddChannel(null, null);
                break;
        }
    }

    private void AddChannel(Func<float[]> get, Action<float[]> set)
    {
        _channels.Add(new Channel { Get = get, Set = set });
    }

    // The end state that the arguments describe, from a current state.
    private float[] EndFrom(float[] current)
    {
        float[] end = (float[])current.Clone();
        string whole = _type == "move" ? "position" : _type == "color" ? "color" : _type == "scale" ? "scale" : "rotation";
        // For RotateAdd this stub reads only x, y and z as added amounts. The amount argument that
        // iTween's RotateAdd takes is ignored, so a call giving only amount leaves the rotation
        // unchanged.
        if (_args[whole] != null && !_isAdd)
        {
            float[] given = Pack(_args[whole]);
            Array.Copy(given, end, Math.Min(given.Length, end.Length));
        }
        string[] axes = _type == "color" ? new[] { "r", "g", "b", "a" } : new[] { "x", "y", "z" };
        for (int i = 0; i < axes.Length && i < end.Length; i++)
        {
            if (_args[axes[i]] != null)
            {
                end[i] = _isAdd ? current[i] + Number(axes[i], 0f) : Number(axes[i], 0f);
            }
        }
        if (_type == "rotate" && !_isAdd)
        {
            // A rotation goes the short way round to the given angles.
            for (int i = 0; i < 3; i++)
            {
                float delta = ((end[i] - current[i]) % 360f + 540f) % 360f - 180f;
                end[i] = current[i] + delta;
            }
        }
        return end;
    }

    private void Begin()
    {
        _started = true;
        if (_type != "value")
        {
            // A newer tween of the same type on the object takes over from the older ones.
            foreach (iTween other in GetComponents<iTween>())
            {
                if (other != this && other._started && other.enabled && other._type == _type)
                {
                    other.Finish();
                }
            }
        }
        if (_type == "value" || _isFrom)
        {
            return;
        }
        foreach (Channel channel in _channels)
        {
            channel.From = channel.Get();
            channel.To = EndFrom(channel.From);
        }
    }

    void Update()
    {
        float dt = _ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (_delay > 0f)
        {
            _delay -= dt;
            if (_delay > 0f)
            {
                return;
            }
            dt = -_delay;
        }
        if (!_started)
        {
            Begin();
        }
        _elapsed += dt;
        bool done = _time <= 0f || _elapsed >= _time;
        float t = done ? 1f : _elapsed / _time;
        Apply(Ease(_ease, _backwards ? 1f - t : t));
        SendCallback("onupdate", "onupdatetarget", _type == "value" ? Unpack(_channels[0], _backwards ? 1f - t : t) : null);
        if (!done || !enabled)
        {
            return;
        }
        if (_loop == LoopType.none)
        {
            Finish();
            SendCallback("oncomplete", "oncompletetarget", _args["oncompleteparams"]);
            return;
        }
        _elapsed = 0f;
        _backwards = _loop == LoopType.pingPong && !_backwards;
    }

    private void Apply(float eased)
    {
        foreach (Channel channel in _channels)
        {
            if (channel.Set != null && channel.From != null)
            {
                channel.Set(Lerp(channel.From, channel.To, eased));
            }
        }
    }

    private object Unpack(Channel channel, float t)
    {
        float[] v = Lerp(channel.From, channel.To, Ease(_ease, t));
        if (_valueType == typeof(Vector2)) return new Vector2(v[0], v[1]);
        if (_valueType == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
        if (_valueType == typeof(Color)) return new Color(v[0], v[1], v[2], v[3]);
        return v[0];
    }

    private void SendCallback(string methodKey, string targetKey, object value)
    {
        string method = _args[methodKey] as string;
        if (string.IsNullOrEmpty(method))
        {
            return;
        }
        // The named target, else the tweened object; a target destroyed since gets nothing.
        GameObject target = _args[targetKey] == null ? gameObject : _args[targetKey] as GameObject;
        if (target == null)
        {
            return;
        }
        if (value != null)
        {
            target.SendMessage(method, value);
        }
        else
        {
            target.SendMessage(method);
        }
    }

    private void Finish()
    {
        enabled = false;
        Destroy(this);
    }

    private float Number(string key, float fallback)
    {
        object value = _args[key];
        return value == null ? fallback : Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    private static float[] V(Vector3 v) { return new[] { v.x, v.y, v.z }; }
    private static float[] V(Vector2 v) { return new[] { v.x, v.y, 0f }; }

    private static float[] Pack(object value)
    {
        switch (value)
        {
            case Vector3 v3: return V(v3);
            case Vector2 v2: return V(v2);
            case Color c: return new[] { c.r, c.g, c.b, c.a };
            case null: return new[] { 0f };
            default: return new[] { Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture) };
        }
    }

    private static float[] Lerp(float[] from, float[] to, float t)
    {
        float[] result = new float[from.Length];
        for (int i = 0; i < from.Length; i++)
        {
            result[i] = from[i] + ((i < to.Length ? to[i] : from[i]) - from[i]) * t;
        }
        return result;
    }

    // Easing curves over t in [0, 1]; each gives 0 at 0 and 1 at 1.
    private static float Ease(EaseType ease, float t)
    {
        const float pi = MathF.PI;
        switch (ease)
        {
            // This spring is a damped cosine, not iTween's own spring formula, so its overshoot
            // has a different shape.
            case EaseType.spring: return 1f - (1f - t) * (1f - t) * MathF.Cos(3f * pi * t);
            case EaseType.easeInSine: return 1f - MathF.Cos(t * pi / 2f);
            case EaseType.easeOutSine: return MathF.Sin(t * pi / 2f);
            case EaseType.easeInOutSine: return (1f - MathF.Cos(pi * t)) / 2f;
            case EaseType.easeOutCubic: return 1f - MathF.Pow(1f - t, 3f);
            case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - MathF.Pow(2f - 2f * t, 3f) / 2f;
            case EaseType.easeOutQuint: return 1f - MathF.Pow(1f - t, 5f);
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
            case EaseType.easeInOutExpo:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : (2f - MathF.Pow(2f, 10f - 20f * t)) / 2f;
            case EaseType.easeOutBack:
                const float back = 1.70158f;
                return 1f + (back + 1f) * MathF.Pow(t - 1f, 3f) + back * MathF.Pow(t - 1f, 2f);
            case EaseType.easeOutBounce:
                if (t < 1f / 2.75f) return 7.5625f * t * t;
                if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                t -= 2.625f / 2.75f;
                return 7.5625f * t * t + 0.984375f;
            default: return t;
        }
    }
}
