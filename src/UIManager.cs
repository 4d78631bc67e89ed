/// <summary>
/// The name UIManager as files outside namespace UI write it: UIManager.inst and
/// UIManager.DialogType are UI.UIManager's own.
/// </summary>
public abstract class UIManager : UI.UIManager
{
}
