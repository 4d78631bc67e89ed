using UnityEngine;

/// <summary>
/// Shows on a button how long is left until a given server time, counting down each second.
/// </summary>
public class TimeRemainAttachment : CityTouchCircleBtnAttachment
{
    /// <summary>
    /// The seconds left when given, and the server time they run out at.
    /// </summary>
    public class TRAData : CityTouchCircleBtnAttachment.AttachmentData
    {
        public int remainTime;
        public int endTime;
    }

    public UILabel header;
    private int endTime;

    public override void SeedData(CityTouchCircleBtnAttachment.AttachmentData ad)
    {
        TRAData data = ad as TRAData;
        if (data == null)
            return;
        endTime = data.endTime;
        RefreshTime(NetServerTime.inst.ServerTimestamp);
        Oscillator.Instance.secondEvent -= RefreshTime;
        Oscillator.Instance.secondEvent += RefreshTime;
    }

    void OnDisable()
    {
        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= RefreshTime;
    }

    void RefreshTime(int serverTime)
    {
        int left = endTime - NetServerTime.inst.ServerTimestamp;
        if (left < 0)
            left = 0;
        if (header != null)
            header.text = Utils.FormatTime(left, false, false);
    }
}
