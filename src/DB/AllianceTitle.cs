namespace DB
{
    /// <summary>
    /// The rank labels of the member titles (AllianceMemberData.title).
    /// </summary>
    public static class AllianceTitle
    {
        /// <summary>
        /// "R1" to "R4" for titles 1 to 4; both high lords (titles 5 and 6) are "R5"; title 0, a
        /// candidate, is "R0".
        /// </summary>
        public static string TitleToRank(int title)
        {
            if (title >= AllianceMemberData.TITLE_TEMP_HIGH_LORD)
                return "R5";
            return "R" + title;
        }
    }
}
