using System.Collections;
using DB;

/// <summary>
/// A message on the alliance board ("Alliance:loadComments"): who wrote it, when, and the text.
/// </summary>
public class AllianceBoardPayload
{
    public static class Params
    {
        public const string UID = "uid";
        public const string NAME = "name";
        public const string PORTRAIT = "portrait";
        public const string ICON = "icon";
        public const string CONTENT = "content";
        public const string CTIME = "ctime";
    }

    public long uid;

    public string name = string.Empty;

    public int portrait;

    /// <summary>
    /// The writer's custom portrait, if any.
    /// </summary>
    public string icon = string.Empty;

    public string content = string.Empty;

    public int ctime;

    public void Decode(object orgData)
    {
        Hashtable data = orgData as Hashtable;
        if (data == null)
            return;
        DatabaseTools.UpdateData(data, Params.UID, ref uid);
        DatabaseTools.UpdateData(data, Params.NAME, ref name);
        DatabaseTools.UpdateData(data, Params.PORTRAIT, ref portrait);
        DatabaseTools.UpdateData(data, Params.ICON, ref icon);
        DatabaseTools.UpdateData(data, Params.CONTENT, ref content);
        DatabaseTools.UpdateData(data, Params.CTIME, ref ctime);
    }
}
