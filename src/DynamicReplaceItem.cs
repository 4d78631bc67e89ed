/*
 * Base class for items that DynamicReplaceAnimator swaps. Subclasses implement Init and override
 * FlyOut and FlyIn; the base FlyOut only logs the widget bounds size, and the base FlyIn does
 * nothing.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class DynamicReplaceItem : MonoBehaviour
{
    public Action onFlyOutFinished;
    public Action onFlyInFinished;

    public abstract void Init(object args);

    public virtual void FlyOut(Action action = null)
    {
        var b = NGUIMath.CalculateRelativeWidgetBounds(this.transform);
        Debug.LogWarning("sts is " + b.size.x + "====" + b.size.y);
    }

    public virtual void FlyIn(Action action = null)
    {
        
    }
}
