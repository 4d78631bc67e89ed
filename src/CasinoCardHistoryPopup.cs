/*
 * Shows a casino chest's card grid: each slot gets its reward icon from the chest config, and
 * slots the player has opened get their opening order and a collected badge. OnShow copies the
 * parameter into fields. When the chest id is -1, the popup asks the server ("casino:getChest")
 * for the chest id and opened list before filling the grid; otherwise it uses the passed data.
 * Filling runs ShowAllCardItemData, then UpdateChangedItemInfo, which turns each opened entry's
 * 1-based indices into 0-based slots. Tapping a collected icon places and fills a tip, and the
 * share button's behaviour depends on isFromShare.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using DB;

public class CasinoCardHistoryPopup : Popup 
{
	public class Parameter : UI.Popup.PopupParameter
	{
		public long uid;
		public int chestId;
		public ArrayList openedCellList;
		public bool isFromShare;
	}

    [Serializable]
	public class CardItemInfo
	{
		public UITexture texture;
		public UILabel step;
		public GameObject collected;
		public GameObject highlight;

		[HideInInspector]
		public int itemId;
		[HideInInspector]
		public string type;
	}
	public GameObject tipItem;
	public UILabel tipName;
	public UILabel tipDetails;
	public CardItemInfo[] cardItemInfo;

	public UILabel buttonText;

	/// <summary>
	/// Entries are Hashtables carrying 1-based "open_index" and "config_index"; their list order
	/// gives the step number shown on each card.
	/// </summary>
	private ArrayList openedCellList = new ArrayList();
	private long uid;
    private int currentChestId;
	private bool isFromShare = false;

	private float tipShowOffsetY;
	private float tipShowOffsetX = 0.65f;

	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Parameter param = orgParam as Parameter;
		if (null != param)
		{
			uid = param.uid;
			currentChestId = param.chestId;
			openedCellList = param.openedCellList;
			isFromShare = param.isFromShare;
		}
		ShowCardHistoryDetails ();
	}

	public void ShowCardHistoryDetails()
	{
        // -1 means the caller passed no chest, so the chest id and opened cells come from the
        // server reply instead.
        if (currentChestId == -1)
        {
            MessageHub.inst.GetPortByAction("casino:getChest").SendRequest(null, (bool ret, object data) => {
                if (ret)
                {
                    Hashtable hashData = data as Hashtable;
                    if (hashData != null && hashData["chest_id"] != null)
                    {
                        DatabaseTools.UpdateData(hashData, "chest_id", ref currentChestId);
                        DatabaseTools.CheckAndParseOrgData(hashData["opened"], out openedCellList);
                        ShowAllCardItemData(currentChestId, openedCellList);
                    }
                }
            }, true);
        }
        else
        {
            ShowAllCardItemData(currentChestId, openedCellList);
        }
            
       // Runs right away, without waiting for the server reply; the label depends only on
       // isFromShare.
       UpdateShareBtnText();
    }

    public void ShowAllCardItemData(int chestId, ArrayList openedCellList)
	{
        if (chestId == -1)
        {
            return;
        }

        // Slot i of cardItemInfo shows reward i of the chest, so the reward dictionary is keyed by
        // 0-based slot index.
        CasinoChestInfo chestInfo = ConfigManager.inst.DB_CasinoChest.GetItem(chestId);
        List<CasinoChestInfo> chestList = ConfigManager.inst.DB_CasinoChest.GetCasinoChestInfoList();
        Dictionary<int, CasinoChestInfo.RewardItemInfo> chestDic = chestInfo.GetRewardItemInfo();

        for (int i = 0; i < cardItemInfo.Length; i++)
        {
            CardItemInfo card = cardItemInfo[i];
            string itemPath = string.Empty;

            if (card != null && chestDic[i] != null)
            {
                // Reset so that non-item slots keep no stale id; ShowClickedItemTipInfo uses
                // itemId to look up tip text.
                card.itemId = -1;
                card.type = chestDic[i].type;

                if (chestDic[i].type == "item")
                {
                    // For "item" rewards, the reward string is an item id; an empty string gives
                    // -1, which the item lookup is expected not to match.
                    int rewardIndex = string.IsNullOrEmpty(chestDic[i].reward) ? -1 : int.Parse(chestDic[i].reward);
                    ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(rewardIndex);

                    card.itemId = rewardIndex;
                    if (item != null)
                    {
                        itemPath = item.ImagePath;
                    }
                }
                else
                {
                    // Non-item rewards use an icon named after the lowercased type.
                    itemPath = "Texture/ItemIcons/icon_casino_" + chestDic[i].type.ToLower();
                }

                if (!string.IsNullOrEmpty(itemPath))
                {
                    BuilderFactory.Instance.HandyBuild(card.texture, itemPath, null);
                }

                // highlightIndex is 1-based: a value of 3 plays particles on slot i = 2.
                if (chestInfo.highlightIndex == i + 1)
                {
                    CasinoFunHelper.Instance.PlayParticles(card.highlight);
                }
            }
        }
        UpdateChangedItemInfo();
    }

	private void UpdateShareBtnText()
	{
		if (!isFromShare)
		{
			buttonText.text = Utils.XLAT("tavern_uppercase_share");
		}
		else
		{
			buttonText.text = Utils.XLAT("tavern_rewards_invite_to_try");
		}
	}

    private void UpdateShareBtnStatus(bool enable)
    { 
        UIButton shareButton = this.buttonText.transform.parent.GetComponent<UIButton>();
        shareButton.isEnabled = enable;
        shareButton.UpdateColor(true);
    }

	private void UpdateChangedItemInfo()
	{
       if(openedCellList !=null )
        {
            for(int i=0; i<openedCellList.Count; i++)
            {
                Hashtable openIndexHashTable = openedCellList[i] as Hashtable;
                if(openIndexHashTable !=null )
                {
                    //server index
                    int openIndex = -1;
                    int configIndex = -1;
                    DatabaseTools.UpdateData(openIndexHashTable, "open_index", ref openIndex);
                    DatabaseTools.UpdateData(openIndexHashTable, "config_index", ref configIndex);
                    // Server indices are 1-based. For example, the first entry with open_index 2
                    // and config_index 5 calls UpdateClickedItemInfo(1, 4, 1), which marks slot 4
                    // as step 1.
                    UpdateClickedItemInfo(openIndex - 1, configIndex - 1, i + 1);
                }
            }
        }
	}

	private void UpdateClickedItemInfo(int clickedIndex, int hitIndex, int order)
	{
		// Drops entries whose config slot lies outside the card array, and skips everything when
		// no chest is known.
		if (hitIndex < 0 || hitIndex > cardItemInfo.Length-1 || currentChestId == -1)
		{
			return;
		}
        // The card updated is the configured reward slot (hitIndex).
        int clickedId = hitIndex;
		string itemPath = string.Empty;
        CasinoChestInfo chestInfo = ConfigManager.inst.DB_CasinoChest.GetItem(currentChestId);
		Dictionary<int, CasinoChestInfo.RewardItemInfo> chestDic = chestInfo.GetRewardItemInfo();
		CasinoChestInfo.RewardItemInfo curItemData = chestDic[clickedId];

		CardItemInfo card = cardItemInfo[clickedId];
		if (card != null)
        {
			int rewardIndex = string.IsNullOrEmpty (curItemData.reward) ? -1 : int.Parse (curItemData.reward);
            card.itemId = rewardIndex;

            itemPath = GetRewardItemPath(curItemData);
            if (!string.IsNullOrEmpty(itemPath))
            {
                BuilderFactory.Instance.HandyBuild(card.texture, itemPath, null);
            }

			if (chestInfo.highlightIndex == clickedId + 1)
			{
                CasinoFunHelper.Instance.PlayParticles(card.highlight);
			}
        }

        // The step label and its parent become visible only for opened slots, together with the
        // collected badge.
        cardItemInfo[clickedId].step.text = string.Format(Utils.XLAT("tavern_rewards_step_num"), order.ToString());
        cardItemInfo[clickedId].step.transform.parent.gameObject.SetActive(true);
        cardItemInfo[clickedId].collected.SetActive(true);
    }

	/// <summary>
	/// Starts from the item's image path, then replaces it with the type icon whenever the type
	/// text does not contain "item".
	/// </summary>
	public string GetRewardItemPath(CasinoChestInfo.RewardItemInfo curItemData)
	{
		string itemPath = string.Empty;
		int rewardIndex = string.IsNullOrEmpty (curItemData.reward) ? -1 : int.Parse (curItemData.reward);
		ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem (rewardIndex);
		if (item != null)
			itemPath = item.ImagePath;

		if (!curItemData.type.Contains ("item"))
        {
            itemPath = "Texture/ItemIcons/icon_casino_" + curItemData.type.ToLower();
        }

		return itemPath;
	}

	public void OnCollectedIconPressed(int clickedId)
	{
		ShowClickedItemTipInfo (clickedId);

		// The tip is moved next to the card's texture, shifted left by tipShowOffsetX, and keeps
		// its own z so its draw depth is unchanged.
		if (clickedId < cardItemInfo.Length)
		{
			Vector3 tipPos = cardItemInfo [clickedId].texture.transform.position;
			Vector3 parentPos = tipItem.transform.position;
			tipItem.transform.position = new Vector3 (tipPos.x-tipShowOffsetX, tipPos.y, parentPos.z);
			tipItem.SetActive (true);
		}
	}

	public void ShowClickedItemTipInfo(int clickedIndex)
	{
		if (clickedIndex <= cardItemInfo.Length - 1)
		{
			ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem (cardItemInfo [clickedIndex].itemId);
			// "~" remains when the slot has no known item and its type contains "item".
			tipName.text = "~";
			tipDetails.text = "~";
			if (itemInfo != null)
			{
				tipName.text = itemInfo.LocName;
				tipDetails.text = itemInfo.LocDescription;
			}
			else if (!cardItemInfo [clickedIndex].type.Contains ("item"))
			{
				// Non-item rewards show their raw type string as the name, with a shared
				// multiplier description.
				tipName.text = cardItemInfo [clickedIndex].type;
				tipDetails.text = Utils.XLAT("tavern_cards_rewards_multiply_description");
			}
		}
	}

	public void OnShareBtnPressed()
	{
		// This popup closes before the follow-up opens. Outside a share, the next step is the
		// share confirmation (type 0); from a share, it starts the casino scene.
		UIManager.inst.ClosePopup (ID);

		if (!isFromShare)
		{
			UIManager.inst.OpenPopup ("Casino/ConfirmationPopup", new CasinoConfirmationPopup.Parameter{type = 0});
		}
		else
		{
			CasinoFunHelper.Instance.ShowFirstCasinoScene();
		}
	}

	public void OnCloseBtnPressed()
	{
		UIManager.inst.ClosePopup (ID);
	}
}
