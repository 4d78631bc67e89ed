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

    /// <summary>
    /// Writes each tutorial line's current step to the debug log (TutorialDialog does before it saves the record).
    /// </summary>
    public void DebugLog()
    {
        foreach (var entry in currentProcess)
            DebugEx.Log("NewTutorialRecord " + entry.Key + ": " + entry.Value);
    }
}
