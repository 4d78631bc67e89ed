/*
 * Card recommending an alliance. Show stores the item data and an on-hide callback, activates the
 * card, starts a five-minute auto-close coroutine and fills in the name, language and creator
 * portrait. Join first requests alliance details and then sends the join request; success hides
 * the card and queues a join toast. Hide deactivates the card, stops the timer if it is still
 * running and calls the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;

public class AllianceRecommendTip : MonoBehaviour
{
    /// <summary>
    /// Auto-close delay in seconds.
    /// </summary>
    private const float FIVE_MINUTES = 300.0f;
    public UITexture m_Portrait;

    public UILabel m_AllianceName;

    public UILabel m_Language;

    private AllianceSearchItemData m_ItemData;

    private Coroutine m_AutoCloseCoroutine;

    private System.Action m_OnHide;

    public void Show(AllianceSearchItemData itemData, System.Action onHide)
    {
        m_ItemData = itemData;
        m_OnHide = onHide;
        this.gameObject.SetActive(true);
        m_AutoCloseCoroutine = this.StartCoroutine(AutoCloseJob());
        // Produces text such as "[TAG]Name", with no space after the tag.
        m_AllianceName.text = string.Format("[{0}]{1}", m_ItemData.tag, m_ItemData.name);
        Dictionary<string, string> para = new Dictionary<string, string>();
	    // The key "0" fills the matching placeholder of the localized language string.
	    para.Add("0", Language.Instance.GetLanguageName(m_ItemData.language));
	    m_Language.text = ScriptLocalization.GetWithPara("id_language_lang", para);
        BuilderFactory.Instance.HandyBuild(m_Portrait, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + m_ItemData.creatorPortrait, null);
	}

    public void OnClosePressed()
    {
        Hide();
    }

	public void OnJoinPressed()
	{
		Hashtable postData = new Hashtable ();
		postData ["alliance_id"] = m_ItemData.allianceID;
		// The join request follows whatever the detail request returns.
		MessageHub.inst.GetPortByAction ("Alliance:getAllianceDetailInfo").SendRequest (postData, (bool ret, object data) => {
			SendJoinRequest();
		}, true);
	}

    private void SendJoinRequest()
    {
        AllianceManager.Instance.JoinAlliance(m_ItemData.allianceID, (bool ret, object data) =>
        {
            if (ret)
            {
		        Hide();
		        // The toast reads the alliance through PlayerData.inst.allianceId rather than
		        // m_ItemData, so that id must already be updated by the successful join.
		        var allianceData = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
		        var para = new Dictionary<string, string>();
		        para["Alliance_Name"] = allianceData.allianceName;
		        var toastData = ConfigManager.inst.DB_Toast.GetData("toast_alliance_join");
		        ToastArgs arg = new ToastArgs(toastData, para);
		        ToastManager.Instance.AddToast("BASIC_TOAST", arg);
            }
        });
    }

    private IEnumerator AutoCloseJob()
    {
        yield return new WaitForSeconds(FIVE_MINUTES);
        // The handle is cleared before Hide, so Hide does not call StopCoroutine on the coroutine
        // that is running.
        m_AutoCloseCoroutine = null;
        Hide();
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
        if (m_AutoCloseCoroutine != null)
        {
            StopCoroutine(m_AutoCloseCoroutine);
            m_AutoCloseCoroutine = null;
        }
        // m_OnHide runs on every hide path: the close button, a successful join and the timer.
        if (m_OnHide != null)
        {
            m_OnHide();
        }
    }
}
