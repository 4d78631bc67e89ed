using System.Collections.Generic;

/// <summary>
/// A search of the mails kept on the device (ClientMailStorage.GetMailList): the filters in
/// activeArguments apply, in their order, with the values below.
/// </summary>
public class MailQueryArg
{
    public enum MailQueryArgs
    {
        Subject,
        FromUID,
        ToUID,
        FavStatus,
        ReadStatus,
        MailState,
        RetrievalLimit,
        StartMailId,
        StartCtime,
        TypeList,
    }

    public List<MailQueryArgs> activeArguments = new List<MailQueryArgs>();

    public string subject = string.Empty;
    public long fromUID;
    public long toUID;
    public bool favStatus;
    public bool readStatus;
    public int mailState;
    public int retrievalLimit;
    public long startId;
    public long startCtime;
    public List<MailType> validTypes = new List<MailType>();
}
