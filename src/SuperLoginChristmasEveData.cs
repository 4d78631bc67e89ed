/// <summary>
/// The Christmas login event ("super_log_in_christmas"), held apart from the anniversary one; its
/// state has the same form.
/// </summary>
public class SuperLoginChristmasEveData : SuperLoginBaseData
{
}
