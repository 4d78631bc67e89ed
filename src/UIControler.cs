/// <summary>
/// The name UIControler as files outside namespace UI write it: their UIControler.UIParameter and
/// the other nested types are UI.UIControler's own.
/// </summary>
public abstract class UIControler : UI.UIControler
{
}
