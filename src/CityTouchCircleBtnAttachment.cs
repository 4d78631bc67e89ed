/*
 * Base hook that subclasses override to receive attachment data.
 */
using UnityEngine;

public class CityTouchCircleBtnAttachment : MonoBehaviour 
{
    public virtual void SeedData(CityTouchCircleBtnAttachment.AttachmentData ad)
    {
    }
    public class AttachmentData
    {

    }
}
