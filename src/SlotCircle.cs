/*
 * A junction marker on the research tree, switched between its lit and unlit sprites by the tree
 * dialog when the marker is created.
 */
using UnityEngine;
using UI;

public class SlotCircle : MonoBehaviour
{

    public UnityEngine.Vector2 position;
    public UISprite On;
    public UISprite Off;

    public override string ToString()
    {
        return position.ToString();
    }

    public bool Enable
    {
        set
        {
            // Exactly one of the two sprites is enabled after any assignment; the property cannot
            // be read back.
            if (value)
            {
                On.enabled = true;
                Off.enabled = false;
            }
            else
            {
                On.enabled = false;
                Off.enabled = true;
            }
        }
    }
}
