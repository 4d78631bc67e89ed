/*
 * Tip panel showing a skill group's icon, name and description. Show makes the panel visible and
 * starts a countdown that hides it again after _showTime seconds.
 */
using UnityEngine;
using System.Collections;

public class DragonSkillTipItem : MonoBehaviour
{
    [SerializeField] private UITexture _icon;
    [SerializeField] private UILabel _name;
    [SerializeField] private UILabel _desc;

    /// <summary>
    /// Seconds the tip stays visible, set in the inspector, with a default of 4.
    /// </summary>
    [SerializeField] private float _showTime = 4;

    public void SetSkillId(int skillId)
    {
        ConfigDragonSkillGroupInfo groupInfo = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupBySkillId(skillId);
        if (groupInfo == null)
        {
            D.error("can not find skill group info for skill id: " + skillId);
            return;
        }

        BuilderFactory.Instance.HandyBuild(_icon, groupInfo.IconPath, null);
        _name.text = Utils.XLAT(groupInfo.localization_name);
        _desc.text = Utils.XLAT(groupInfo.localization_description);
    }

    public void Show()
    {
        // The object must be active before StartCoroutine, because Unity cannot start a coroutine
        // on an inactive object.
        gameObject.SetActive(true);
        // A repeated Show restarts the countdown, so the earlier timer cannot hide the new tip
        // early.
        StopAllCoroutines();
        StartCoroutine(AutoDisableCoroutine(_showTime));
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private IEnumerator AutoDisableCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        Hide();
    }
}
