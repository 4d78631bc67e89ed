/*
 * Fills one resource stat row: SetDetails writes the name into mProduction, and the
 * thousands-formatted production and level into mCapacity and mLevel.
 */
using UnityEngine;

public class BuildInfoResourceStatItem : MonoBehaviour {
    public UILabel  mLevel;
    public UILabel  mProduction;
    public UILabel  mCapacity;
    #region 公共方法
    public void SetDetails(string name, int production, int level)
    {
        mProduction.text = name;
        mCapacity.text = Utils.FormatThousands(production.ToString());
        mLevel.text = Utils.FormatThousands(level.ToString());
    }
    #endregion
}
