/*
 * Turns a two-finger drag into camera zoom. Each drag start opens a position list for its touch id
 * in a static dictionary shared by every instance. Each drag step appends to that list. When
 * exactly two touches are tracked and each has two or more samples, the distance between their
 * latest points is compared with their previous points. Spreading the fingers lowers
 * orthographicSize by 0.01, pinching raises it, and the result is clamped to 0.5–2.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUIDragScale : MonoBehaviour
{   
    static Dictionary<int, List<Vector2>> dragPos = new Dictionary<int, List<Vector2>>();
    public void OnDrag(Vector2 dir)
    {        
        // OnDragStart must have run for this touch id first, or the indexer throws
        // KeyNotFoundException.
        dragPos[UICamera.currentTouchID].Add(UICamera.lastTouchPosition);
        if(dragPos.Count == 2)
        {
            List<Vector2> p1 = null;
            List<Vector2> p2 = null;
            foreach(var value in dragPos.Values)
            {
                if (p1 == null)
                {
                    p1 = value;
                }
                else if (p2 == null)
                {
                    p2 = value;
                }
            }
            if(p1 != null && p1.Count >= 2 && p2!=null && p2.Count >= 2)
            {
                float nowDis = Vector2.Distance(p1[p1.Count - 1], p2[p2.Count - 1]);
                float lastDis = Vector2.Distance(p1[p1.Count - 2], p2[p2.Count - 2]);

                float size = UICamera.currentCamera.GetComponent<Camera>().orthographicSize;
                // E.g. fingers 120 apart now and 100 before, size 1.0 becomes 0.99, which zooms
                // in.
                if (nowDis > lastDis)
                {
                    size -= 0.01f;
                }
                else if (nowDis < lastDis)
                {
                    size += 0.01f;
                }

                size = Mathf.Clamp(size, 0.5f, 2f);
                UICamera.currentCamera.GetComponent<Camera>().orthographicSize = size;
            }
        }
    }
    public void OnDragStart()
    {
        // Removing first lets a repeated start for the same id replace its list; Dictionary.Add
        // would throw on a duplicate key.
        dragPos.Remove(UICamera.currentTouchID); 
        dragPos.Add(UICamera.currentTouchID, new List<Vector2>());
        dragPos[UICamera.currentTouchID].Add(UICamera.lastTouchPosition);
    }

    public void OnDragEnd()
    {  
        // Dropping the list makes the count fall below 2, so zooming stops as soon as either
        // finger lifts.
        dragPos.Remove(UICamera.currentTouchID); 
    }
}
