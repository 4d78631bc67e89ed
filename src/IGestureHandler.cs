/*
 * Pan gesture handler; the returned bool reports whether the pan was handled.
 */
using UnityEngine;

public interface IGestureHandler
{
    bool HandlePan(Vector2 delta, Vector2 touchPoint);
}
