/// <summary>
/// Alliance member row that takes alliance data, user data and title, and shows nomination.
/// </summary>
public interface IMemberItemRenderer : IOnlineUpdateable
{
    void SetData(DB.AllianceData allianceData, DB.UserData userData, int title);

    void SetNominate(bool nominate);
}
