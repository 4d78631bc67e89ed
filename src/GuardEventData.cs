/// <summary>
/// One event of a guard skill (an NPC skill script): at a time after the skill's take starts,
/// the named method is called on the model's object with the parameter, as an animation event
/// would.
/// </summary>
public class GuardEventData
{
    /// <summary>
    /// Seconds after the take starts.
    /// </summary>
    public float time;

    public string functionName;

    public int intParameter;

    public string stringParameter;
}
