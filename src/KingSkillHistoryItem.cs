/*
 * A list entry that shows one cast-history line, passed to SetDetail, in its label.
 */
using UnityEngine;

public class KingSkillHistoryItem : MonoBehaviour
{
    #region Fields

    [SerializeField]
    private UILabel _labelDetail = null;

    #endregion

    /* API ----------------------------------------------------------------- */

    public void SetDetail(string detail)
    {
        _labelDetail.text = detail;
    }
}
