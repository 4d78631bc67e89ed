/// <summary>
/// Report-style mail whose content is the localized text under "text" in the mail body, shown as
/// "Loading..." until a body exists. Setting content adds or replaces that entry, which requires
/// the body to be loaded, and then raises mailUpdated.
/// </summary>
public class OtherReportMessage : AbstractMailEntry
{
    public string content
    {
        get
        {
            if (body == null)
            {
                return "Loading...";
            }

            return Utils.XLAT(body["text"] as string);
        }

        set
        {
            if (!body.ContainsKey("text"))
            {
                body.Add("text", string.Empty);
            }

            body["text"] = value;

            if (this.mailUpdated != null)
            {
                this.mailUpdated();
            }
        }
    }

    public override string ToString()
    {
        return base.ToString() + "content=" + content;
    }

    public override void Display()
    {
        base.Display();
    }
}
