/// <summary>
/// Holds one toast entry's ids, icon, title and content text.
/// </summary>
public class ToastData
{
  public int internalId;
  public string id;
  public string icon;
  public string title;
  public string content;
}
