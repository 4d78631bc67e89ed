/*
 * Swaps an item's content with a fly animation. The object returned by Utils.DuplicateGOB plays
 * FlyOut, while the original is shifted left by its widget width, re-initialized with args and
 * flies in.
 */
using UnityEngine;

public class DynamicReplaceAnimator
{
    private static System.Action cnn;

    public virtual void PlayReplaceAnimation(DynamicReplaceItem ori, object args)
    {
        GameObject newDynReplaceItem = Utils.DuplicateGOB(ori.gameObject);
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(ori.transform);
        var pos = ori.transform.localPosition;
        // The bounds are relative to ori, so the shift equals the width of all widgets under it.
        pos.x -= bounds.size.x;
        ori.transform.localPosition = pos;
        var dri = newDynReplaceItem.GetComponent<DynamicReplaceItem>();
        dri.FlyOut(null);
        ori.Init(args);
        ori.FlyIn(delegate()
        {
            return;
        });
    }
}
