/*
 * A list entry that shows the text passed to SetContext in its label.
 */
using UnityEngine;

public class KingSkillDetailItem : MonoBehaviour
{
    #region Fields

    [SerializeField]
    private UILabel _labelContext = null;

    #endregion

    /* API ----------------------------------------------------------------- */

    public void SetContext(string context)
    {
        _labelContext.text = context;
    }
}
