/*
 * Displays one record entry as a mail-style timestamp plus the content text from
 * RecodeUIData.GetContent.
 */
using UnityEngine;

public class WonderRecordItem : MonoBehaviour
{
    public UILabel time;
    public UILabel content;
    
    public void SetData(RecodeUIData data)
    {
        time.text = Utils.FormatTimeForMail(data.Time);
        content.text = data.GetContent();
    }
}
