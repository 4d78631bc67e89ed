/// <summary>
/// Member titles (AllianceMemberData.title) the high lord panel checks.
/// </summary>
public enum Title
{
    tempLordTitle = DB.AllianceMemberData.TITLE_TEMP_HIGH_LORD,
}
