/*
 * A connector segment on the research tree that greys or restores its whole object when its
 * highlight flag changes.
 */
using UnityEngine;
using UI;

public class SlotLine : MonoBehaviour
{
    public UnityEngine.Vector2 position;
    /// <summary>
    /// Starts true, so a segment created highlighted keeps the prefab's look and one set to false
    /// is greyed at once.
    /// </summary>
    private bool highLighted = true;

    public override string ToString()
    {
        return position.ToString();
    }
    
    public bool HighLighted
    {
        get
        {
            return highLighted;
        }
        set
        {
            // Acts only on a real change, so repeated assignments of the same value do not regrey
            // or restore the object.
            if (value != this.highLighted)
            {
                this.highLighted = value;
                if (this.highLighted)
                {
                    GreyUtility.Normal(gameObject);
                }
                else
                {
                    GreyUtility.Grey(gameObject);
                }
            }
        }
    }
}
