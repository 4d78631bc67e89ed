// Stand-in for iTween: MoveTo, ScaleTo, ScaleFrom, ValueTo (floats) and Stop, each tween an iTween component on
// its target that runs over Time.deltaTime, lands on its end value and then sends its callbacks as iTween does:
// "onupdate" each frame (ValueTo sends the value), "oncomplete" with "oncompleteparams" at each end, to the
// "...target" object or else the tweened one, by SendMessage. Arguments as iTween reads them: names in any case,
// "time" (1 s), "delay" (0), "easetype" (an EaseType or its name; easeOutExpo), "looptype" (none), "islocal" (false),
// "position"/"scale" (a Vector3 or a Transform) or "x"/"y"/"z". A new tween of the same kind on an object
// replaces the one running there.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only six of real iTween's ease types exist in this stub, so any other ease name given as a
    /// string fails TryParse below and leaves easeOutExpo in place, where real iTween would ease
    /// with it.
    /// </summary>
    public enum EaseType
    {
        linear,
        easeInExpo,
        easeOutExpo,
        easeInBack,
        easeOutBack,
        easeInOutBack,
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong,
    }

    private enum Kind { Move, Scale, Value }

    private Kind kind;
    private Hashtable args;
    private float time = 1f;
    private float delay;
    private EaseType easeType = EaseType.easeOutExpo;
    private LoopType loopType = LoopType.none;
    private bool isLocal;
    private bool started;
    private bool stopped;
    private float runningTime;
    private Vector3 from, to;
    private float fromValue, toValue;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2)
            table.Add(args[i], args[i + 1]);
        return table;
    }

    public static void MoveTo(UnityEngine.GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move);
    }

    public static void ScaleTo(UnityEngine.GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale);
    }

    // Puts the object at the given scale at once, then takes it back to the scale it had.
    public static void ScaleFrom(UnityEngine.GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        Vector3 original = target.transform.localScale;
        target.transform.localScale = TargetVector(args, "scale", original, t => t.localScale);
        args.Remove("x");
        args.Remove("y");
        args.Remove("z");
        args["scale"] = original;
        Launch(target, args, Kind.Scale);
    }

    public static void ValueTo(UnityEngine.GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Value);
    }

    public static void Stop(UnityEngine.GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
            tween.Dispose();
    }

    private static void Launch(UnityEngine.GameObject target, Hashtable args, Kind kind)
    {
        args = CleanArgs(args);
        foreach (iTween other in target.GetComponents<iTween>())
        {
            if (other.kind == kind)
                other.Dispose();
        }
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        // The length comes only from "time" in this stub; a "speed" argument, from which real
        // iTween works out the time by distance, is ignored, and the tween runs for the default
        // second.
        if (args.Contains("time")) tween.time = (float)args["time"];
        if (args.Contains("delay")) tween.delay = (float)args["delay"];
        if (args.Contains("islocal")) tween.isLocal = (bool)args["islocal"];
        if (args.Contains("looptype")) tween.loopType = args["looptype"] is LoopType l ? l : (LoopType)Enum.Parse(typeof(LoopType), args["looptype"].ToString(), true);
        if (args.Contains("easetype"))
        {
            if (args["easetype"] is EaseType e)
                tween.easeType = e;
            else if (Enum.TryParse(args["easetype"].ToString(), true, out EaseType parsed))
                tween.easeType = parsed;
        }
    }

    // Names in lower case, whole and double numbers as floats.
    private static Hashtable CleanArgs(Hashtable args)
    {
        var clean = new Hashtable(args.Count);
        foreach (DictionaryEntry entry in args)
        {
            object value = entry.Value;
            if (value is int || value is double || value is long)
                value = Convert.ToSingle(value);
            clean[entry.Key.ToString().ToLowerInvariant()] = value;
        }
        return clean;
    }

    private static Vector3 TargetVector(Hashtable args, string name, Vector3 current, Func<Transform, Vector3> ofTransform)
    {
        Vector3 result = current;
        if (args[name] is Vector3 v)
            result = v;
        else if (args[name] is Transform t)
            result = ofTransform(t);
        if (args.Contains("x")) result.x = (float)args["x"];
        if (args.Contains("y")) result.y = (float)args["y"];
        if (args.Contains("z")) result.z = (float)args["z"];
        return result;
    }

    private void Begin()
    {
        started = true;
        switch (kind)
        {
            case Kind.Move:
                from = isLocal ? transform.localPosition : transform.position;
                to = TargetVector(args, "position", from, t => isLocal ? t.localPosition : t.position);
                break;
            case Kind.Scale:
                from = transform.localScale;
                to = TargetVector(args, "scale", from, t => t.localScale);
                break;
            case Kind.Value:
                fromValue = (float)args["from"];
                toValue = (float)args["to"];
                break;
        }
    }

    private void Update()
    {
        if (stopped)
            return;
        if (!started)
        {
            delay -= Time.deltaTime;
            if (delay > 0f)
                return;
            Begin();
        }
        runningTime += Time.deltaTime;
        if (runningTime < time)
        {
            Apply(Ease(runningTime / time));
            CallBack("onupdate");
            return;
        }

        Apply(1f);
        CallBack("onupdate");
        if (loopType == LoopType.none)
            Dispose();
        else
        {
            runningTime = 0f;
            if (loopType == LoopType.pingPong)
            {
                Vector3 v = from; from = to; to = v;
                float f = fromValue; fromValue = toValue; toValue = f;
            }
        }
        CallBack("oncomplete");
    }

    private void Apply(float eased)
    {
        switch (kind)
        {
            case Kind.Move:
                Vector3 position = Vector3.LerpUnclamped(from, to, eased);
                if (isLocal) transform.localPosition = position; else transform.position = position;
                break;
            case Kind.Scale:
                transform.localScale = Vector3.LerpUnclamped(from, to, eased);
                break;
        }
    }

    private float CurrentValue()
    {
        return runningTime >= time ? toValue : Mathf.LerpUnclamped(fromValue, toValue, Ease(runningTime / time));
    }

    private float Ease(float t)
    {
        const float s = 1.70158f;
        switch (easeType)
        {
            case EaseType.easeInExpo:
                return Mathf.Pow(2f, 10f * (t - 1f));
            case EaseType.easeOutExpo:
                return 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeInBack:
                return t * t * ((s + 1f) * t - s);
            case EaseType.easeOutBack:
                t -= 1f;
                return t * t * ((s + 1f) * t + s) + 1f;
            case EaseType.easeInOutBack:
                const float s2 = s * 1.525f;
                t *= 2f;
                if (t < 1f)
                    return 0.5f * (t * t * ((s2 + 1f) * t - s2));
                t -= 2f;
                return 0.5f * (t * t * ((s2 + 1f) * t + s2) + 2f);
            default:
                return t;
        }
    }

    private void CallBack(string callbackType)
    {
        if (!args.Contains(callbackType) || !(args[callbackType] is string method))
            return;
        UnityEngine.GameObject target = args[callbackType + "target"] as UnityEngine.GameObject ?? gameObject;
        object parameter = kind == Kind.Value && callbackType == "onupdate" ? CurrentValue() : args[callbackType + "params"];
        target.SendMessage(method, parameter, SendMessageOptions.DontRequireReceiver);
    }

    private void Dispose()
    {
        stopped = true;
        Destroy(this);
    }
}
