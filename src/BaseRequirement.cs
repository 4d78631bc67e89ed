/*
 * Holds one quest requirement's id, target, type and stat key. Its match flag starts false and can
 * only be set true, by calling MatchRequirement.
 */
using UnityEngine;

public class BaseRequirement
{
    private bool _isMatch = false;

    public bool IsMatch { get { return _isMatch; } }

    #region API 

    public string RequirementID { get; set; }

    public long Target = 0;
    public QuestInfo.RequirementType RequirementType;
    public string StatKey { get; set; }

    public void MatchRequirement()
    {
        _isMatch = true;
    }
    #endregion
}
