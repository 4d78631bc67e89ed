/*
 * Shows the seven-day sign-in calendar, pausing the tutorial while open, and sends the sign-in
 * request when collect is pressed. On success the calendar is redrawn and the returned items are
 * handed to RewardsCollectionAnimator to play the collect animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using I2.Loc;
using UI;

public class SignPopup : Popup
{
	public SignSlot[] m_Slots;
	public UIButton m_Collect;
	public UILabel m_Tip;

	/// <summary>
	/// The Pause here is paired with Resume in OnClose.
	/// </summary>
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		TutorialManager.Instance.Pause();
		UpdateUI();
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		TutorialManager.Instance.Resume();
	}

	public void OnCloseButtonPressed()
	{
		UIManager.inst.ClosePopup(ID);
	}

	/// <summary>
	/// Acts only on success; on failure nothing changes. The reply is read as a Hashtable of item
	/// id to count, both parsed from strings. An entry that fails to parse is logged and skipped;
	/// other exceptions are not caught here.
	/// </summary>
	public void OnCollectButtonPressed()
	{
		MessageHub.inst.GetPortByAction("Player:signIn").SendRequest(null, (ret, data) =>
		{
			if (ret)
			{
				AudioManager.Instance.StopAndPlaySound("sfx_ui_signin");
				UpdateUI();
				Hashtable receiveItems = data as Hashtable;
				IDictionaryEnumerator en = receiveItems.GetEnumerator();
				// Cleared before filling so items from an earlier collection are not replayed.
				RewardsCollectionAnimator.Instance.Clear();
				while (en.MoveNext())
				{
					try
					{
						var item_id = int.Parse(en.Key.ToString());
						var count = int.Parse(en.Value.ToString());
						var item = ConfigManager.inst.DB_Items.GetItem(item_id);
						ItemRewardInfo.Data itemInfo = new ItemRewardInfo.Data();
						itemInfo.count = count;
						itemInfo.icon = item.ImagePath;
						RewardsCollectionAnimator.Instance.items.Add(itemInfo);
					}
					catch (System.FormatException e)
					{
						D.error("{0}: item_id = {1}, count = {2}", e.Message, en.Key, en.Value);
						continue;
					}
				}

				RewardsCollectionAnimator.Instance.CollectItems(true);
			}
		});
	}

	/// <summary>
	/// Slots before the streak count are past, the slot at the count is today and collectable only
	/// if not yet signed, later ones are normal. Example: 3 days and not signed gives slots 0-2
	/// past, slot 3 unsigned and the button on; at 7 or more days no slot is today and the button
	/// stays off.
	/// </summary>
	private void UpdateUI()
	{
		int continuousSignInDays = Utils.GetSignInDays();
		m_Collect.isEnabled = false;
		for (int i = 0; i < 7; i++)
		{
			SignInData signInData = ConfigManager.inst.DB_SignIn.GetByTimes(i + 1);
			m_Slots[i].SetData(signInData, i);
			if (i < continuousSignInDays)
			{
				m_Slots[i].SetPast();
			}
			else if (i == continuousSignInDays)
			{
				if (Utils.IsSignedIn())
				{
					m_Slots[i].SetNormal();
				}
				else
				{
					m_Slots[i].SetUnsigned();
					m_Collect.isEnabled = true;
				}
			}
			else
			{
				m_Slots[i].SetNormal();
			}
		}

		// The count is wrapped in NGUI colour markup, for example [00FF00]3[-].
		string numClrStr = "00FF00";
		string template = "[{0}]{1}[-]";

		if (continuousSignInDays <= 1)
		{
			Dictionary<string, string> para = new Dictionary<string, string>();
			para["num"] = string.Format(template, numClrStr, continuousSignInDays);
			m_Tip.text = ScriptLocalization.GetWithPara("continuous_sign_in_total_number_description", para);
		}
		else
		{
			Dictionary<string, string> para = new Dictionary<string, string>();
			para["num"] = string.Format(template, numClrStr, continuousSignInDays);
			m_Tip.text = ScriptLocalization.GetWithPara("continuous_sign_in_total_number_description", para);
		}
	}
}
