/*
 * Attachment for a city touch circle button that shows a header text and a sprite name taken from
 * IBRAData.
 */
using UnityEngine;

public class ItemBoostResAttachment : CityTouchCircleBtnAttachment
{
    public UILabel header;
    public UISprite type;

    public class IBRAData : CityTouchCircleBtnAttachment.AttachmentData
    {
        public string content;
        public string typename;
    }

    public override void SeedData(CityTouchCircleBtnAttachment.AttachmentData ad)
    {
        // Data of any other type is ignored, leaving both widgets unchanged.
        IBRAData d = ad as IBRAData;
        if (d != null)
        {
            header.text = d.content;
            type.spriteName = d.typename;
        }
    }
}
