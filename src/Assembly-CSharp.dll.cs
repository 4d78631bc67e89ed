/// <summary>
/// Maps the name of each tutorial in progress to a string value for it.
/// </summary>
public class NewTutorialRecord
{
    public System.Collections.Generic.Dictionary<string, string> currentProcess;
    public NewTutorialRecord()
    {
        currentProcess = new System.Collections.Generic.Dictionary<string, string>();
        return;
    }
}
