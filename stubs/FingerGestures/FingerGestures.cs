// Stand-in for FingerGestures: the gestures (TapGesture, DragGesture, PinchGesture), their recognizers
// (TapRecognizer, DragRecognizer, PinchRecognizer), the hover detector, the fingers and the global touch filter.
// Input comes from the caller (the engine's loop's `tap x y`, set as its TapHook once a tap recognizer is made, or a test): FingerGestures.Tap, Drag and Pinch pass the touch
// through GlobalTouchFilter (finger 0 at the touch's screen position) and, when it lets it through, raise the
// gesture on every active, enabled recognizer of that kind, which hands it to its OnGesture event and sends it as
// a message ("OnTap", "OnDrag", "OnPinch") to its own object, as FingerGestures does. A drag or pinch comes as the
// phases Started, Updated, Ended. FingerHoverDetector.Hover raises Exit for the object left and Enter for the new one.
using System.Collections.Generic;
using UnityEngine;

public enum ContinuousGesturePhase
{
    None,
    Started,
    Updated,
    Ended,
}

public enum FingerHoverPhase
{
    None,
    Enter,
    Exit,
}

public delegate void GestureEventHandler<T>(T gesture) where T : Gesture;

public delegate void FingerEventHandler<T>(T eventData);

public abstract class Gesture
{
    public Vector2 Position { get; set; }
}

public abstract class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; set; }
}

public class TapGesture : Gesture
{
}

public class DragGesture : ContinuousGesture
{
    public Vector2 DeltaMove { get; set; }
}

public class PinchGesture : ContinuousGesture
{
    // Change of the gap between the two fingers since the last update, in pixels (positive apart, negative together).
    public float Delta { get; set; }
}

public abstract class GestureRecognizerTS<T> : MonoBehaviour where T : Gesture
{
    public event GestureEventHandler<T> OnGesture;

    public string EventMessageName;

    protected abstract string DefaultEventMessageName { get; }

    public void Raise(T gesture)
    {
        if (OnGesture != null)
            OnGesture(gesture);
        gameObject.SendMessage(string.IsNullOrEmpty(EventMessageName) ? DefaultEventMessageName : EventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
    }
}

public class TapRecognizer : GestureRecognizerTS<TapGesture>
{
    static TapRecognizer()
    {
        UnityEngine.Headless.EngineLoop.TapHook = FingerGestures.Tap;
    }

    protected override string DefaultEventMessageName { get { return "OnTap"; } }
}

public class DragRecognizer : GestureRecognizerTS<DragGesture>
{
    protected override string DefaultEventMessageName { get { return "OnDrag"; } }
}

public class PinchRecognizer : GestureRecognizerTS<PinchGesture>
{
    protected override string DefaultEventMessageName { get { return "OnPinch"; } }
}

public class FingerHoverEvent
{
    public FingerHoverPhase Phase { get; set; }
    public UnityEngine.GameObject Selection { get; set; }
}

public class FingerHoverDetector : MonoBehaviour
{
    public event FingerEventHandler<FingerHoverEvent> OnFingerHover;

    private UnityEngine.GameObject hovered;

    public void Hover(UnityEngine.GameObject selection)
    {
        if (selection == hovered)
            return;
        if (hovered != null)
            Raise(FingerHoverPhase.Exit, hovered);
        hovered = selection;
        if (selection != null)
            Raise(FingerHoverPhase.Enter, selection);
    }

    private void Raise(FingerHoverPhase phase, UnityEngine.GameObject selection)
    {
        if (OnFingerHover != null)
            OnFingerHover(new FingerHoverEvent { Phase = phase, Selection = selection });
    }
}

public static class FingerGestures
{
    public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);

    public class Finger
    {
        public int Index { get; private set; }
        // The fingers are the touches of a touch screen.
        public bool IsTouch { get { return true; } }

        public Finger(int index)
        {
            Index = index;
        }
    }

    public const int MaxFingers = 10;

    public static GlobalTouchFilterDelegate GlobalTouchFilter;

    private static readonly List<Finger> fingers = new List<Finger>();

    public static Finger GetFinger(int index)
    {
        if (index < 0 || index >= MaxFingers)
            return null;
        while (fingers.Count <= index)
            fingers.Add(new Finger(fingers.Count));
        return fingers[index];
    }

    public static void Tap(Vector2 position)
    {
        if (Passes(position))
            RaiseAll<TapRecognizer, TapGesture>(new TapGesture { Position = position });
    }

    public static void Drag(Vector2 from, Vector2 to)
    {
        if (!Passes(from))
            return;
        RaiseAll<DragRecognizer, DragGesture>(new DragGesture { Position = from, Phase = ContinuousGesturePhase.Started });
        RaiseAll<DragRecognizer, DragGesture>(new DragGesture { Position = to, DeltaMove = to - from, Phase = ContinuousGesturePhase.Updated });
        RaiseAll<DragRecognizer, DragGesture>(new DragGesture { Position = to, Phase = ContinuousGesturePhase.Ended });
    }

    public static void Pinch(Vector2 center, float delta)
    {
        if (!Passes(center))
            return;
        RaiseAll<PinchRecognizer, PinchGesture>(new PinchGesture { Position = center, Phase = ContinuousGesturePhase.Started });
        RaiseAll<PinchRecognizer, PinchGesture>(new PinchGesture { Position = center, Delta = delta, Phase = ContinuousGesturePhase.Updated });
        RaiseAll<PinchRecognizer, PinchGesture>(new PinchGesture { Position = center, Phase = ContinuousGesturePhase.Ended });
    }

    private static bool Passes(Vector2 position)
    {
        return GlobalTouchFilter == null || GlobalTouchFilter(0, position);
    }

    private static void RaiseAll<R, T>(T gesture) where R : GestureRecognizerTS<T> where T : Gesture
    {
        foreach (R recognizer in Object.FindObjectsOfType<R>())
        {
            if (recognizer.isActiveAndEnabled)
                recognizer.Raise(gesture);
        }
    }
}
