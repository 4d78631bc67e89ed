/*
 * Sync moves the parent onto this object's world position and then zeroes the local offset, so the
 * sprite keeps its world spot but now sits at the parent's origin. It needs both a SpriteRenderer
 * and a parent.
 */
using UnityEngine;
public class AnimationSync : MonoBehaviour
{
    void Start()
    {
        
    }
    void Update()
    {
    }

    public void Sync() 
    {
        Debug.LogWarning("current name is "+this.gameObject.GetComponent<SpriteRenderer>().sprite.name);
        this.transform.parent.position = this.transform.position;

        this.transform.localPosition = Vector3.zero;
    }
}
