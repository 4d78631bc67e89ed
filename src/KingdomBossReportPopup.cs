/*
 * Shows a kingdom boss battle report mail and lets the player claim its attached rewards. OnShow
 * turns the mail's hashtable into a KingdomBossReportContent, parses the "attachment" table into
 * _reward, and then runs Init to draw the attacker, the boss, the damage bar and the reward grid.
 * The receive button stays enabled only while the mail's attachment_status is 1. Clicking it asks
 * the mail API for the attachment. On success the callback marks the mail as claimed and plays the
 * collection animation. OnHide undoes the layout through Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UI;
using UnityEngine;

public class KingdomBossReportPopup : BaseReportPopup
{
	private const string bossiconpath = "Texture/AllianceBoss/";
	private KingdomBossReportContent kbrc;
	private WarMessage warMessage;
	public UIScrollView sv;
	public UITable grid;
	public UITable rewardsContentTable;
	public GameObject rewardRender;
	public UIButton receiveBtn;
	public UITable contentTable;
	public Icon leader;
	public Icon boss;
	public IconListComponent list;
	public GameObject trooptemplate;
	public UILabel content;
	public UISlider damageSlider;
	public UISprite begintroops;
	public UILabel progressDesc;
	/// <summary>
	/// Spawned objects that Reset destroys when the popup hides.
	/// </summary>
	private List<GameObject> pool = new List<GameObject>();
	/// <summary>
	/// Reward renderers created by the Update* methods; Clean destroys them all before the grid is
	/// rebuilt.
	/// </summary>
	private List<RewardRender> rewardsrenders = new List<RewardRender>();
	/// <summary>
	/// Built by ConfigReward from the mail attachment; stays null when the mail has no "attachment"
	/// table, which hides the reward section.
	/// </summary>
	private SystemMessage.Reward _reward;
	
	/// <summary>
	/// Needs kbrc and _reward to be set first, so OnShow calls ConfigReward before this. The boss
	/// config row is looked up by the defender uid.
	/// </summary>
	private void Init()
	{
		KingdomBossStaticInfo data = ConfigManager.inst.DB_KingdomBoss.GetItem((int)kbrc.defender.uid);
		BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/AllianceBoss/world_boss", null, true, false, string.Empty);
		leader.SetData("Texture/Hero/Portrait_Icon/player_portrait_icon_" + kbrc.attacker.portrait,kbrc.attacker.icon, new string[]
		               {
			kbrc.attacker.fullname,
			kbrc.attacker.site
		});
		string name = Utils.XLAT("id_lv") + data.BossLevel + " " + data.LocalName;
		boss.SetData("Texture/Events/icon_world_boss", new string[]
		             {
			name,
			kbrc.defender.end_total_troops.ToString(),
			(kbrc.defender.start_total_troops - kbrc.defender.end_total_troops).ToString()
		});
		// When no original total is reported, the start total is used as the full bar.
		if(kbrc.defender.original_total_troops == 0) kbrc.defender.original_total_troops = kbrc.defender.start_total_troops;
		// Worked example: original 1000, start 800, end 600 gives value 0.6, which shows as
		// "60.00%". begindamage is 800/1000*574 = 459.2, so the start-troops sprite is 459 wide,
		// marking where this fight began on a 574-wide bar.
		float value = (float)kbrc.defender.end_total_troops/kbrc.defender.original_total_troops;
		damageSlider.value = value;
		float begindamage = (float)kbrc.defender.start_total_troops /kbrc.defender.original_total_troops * 574;
		begintroops.width = (int)begindamage;
		progressDesc.text = string.Format("{0:0.00%}",value);
		
		// The attacker's row reuses MemberInfoItem by copying the report fields into a
		// MemberDetail.
		MemberInfoItem troopinfo = trooptemplate.GetComponent<MemberInfoItem>();
		MemberDetail md = new MemberDetail();
		md.k = kbrc.attacker.k;
		md.x = kbrc.attacker.x;
		md.y = kbrc.attacker.y;
		md.icon =kbrc.attacker.icon;
		md.acronym =kbrc.attacker.acronym;
		md.name = kbrc.attacker.name;
		md.portrait =kbrc.attacker.portrait;
		md.uid = kbrc.attacker.uid.ToString();
		md.start_troops =kbrc.attacker.start_total_troops;
		md.kill_troops = kbrc.attacker.kill_total_troops;
		troopinfo.SeedData(md);
		
		UpdateReward();
		grid.Reposition();
		rewardsContentTable.Reposition();
		// The content table's reposition is set after a tiny delay instead of at once, so it is
		// requested after this call returns and after the inner tables were asked to lay out.
		Utils.ExecuteInSecs(0.001f, () => {
			contentTable.repositionNow = true;
		});
		// Status 1 is the only value that enables claiming. GainAttachmentCallBack sets it to 2
		// once the claim succeeds.
		receiveBtn.isEnabled = warMessage.attachment_status == 1;
		if (receiveBtn.isEnabled)
		{
			EventDelegate.Add(receiveBtn.onClick, this.HandleReceiveBtnClick);
		}
	}
	
	private static Dictionary<string, int> cgj;
	
	
	/// <summary>
	/// Rebuilds the reward grid from scratch. Resources are added first, then items, then gold, so
	/// this is the order they appear in. The subject text is set even when there are no rewards.
	/// </summary>
	private void UpdateReward()
	{
		Clean();
		if (null == _reward) {
			rewardsContentTable.gameObject.SetActive(false);
		} else {
			rewardsContentTable.gameObject.SetActive(true);
			UpdateResources();
			UpdateItems();
			UpdateGold();
		}
		content.text = I2.Loc.ScriptLocalization.Get("mail_subject_kingdom_boss_battle", true);
		grid.repositionNow = true;
		rewardsContentTable.repositionNow = true;
	}
	
	/// <summary>
	/// Reads param.mail.data["attachment"]. "item" maps item id to amount, "resource" maps resource
	/// name to amount, and "gold" is one number. Keys and amounts go through int.Parse, so a
	/// non-numeric item id or amount throws.
	/// </summary>
	private void ConfigReward()
	{
		//Reward
		Hashtable data = param.mail.data;
		Hashtable rewardContent = data["attachment"] as Hashtable;
		this._reward = null;
		
		if (rewardContent == null)
			return;
		
		this._reward = new SystemMessage.Reward();
		
		if (rewardContent.ContainsKey("item"))
		{
			_reward.items = new List<SystemMessage.ItemReward>();
			Hashtable item = rewardContent["item"] as Hashtable;
			foreach (DictionaryEntry entry in item)
			{
				SystemMessage.ItemReward itemReward = new SystemMessage.ItemReward()
				{
					internalID = int.Parse(entry.Key.ToString()),
					amount = int.Parse(entry.Value.ToString()),
				};
				this._reward.items.Add(itemReward);
			}
		}
		
		if (rewardContent.ContainsKey("resource"))
		{
			this._reward.resources = new List<SystemMessage.ResourceReward>();
			Hashtable resource = rewardContent["resource"] as Hashtable;
			
			foreach (DictionaryEntry entry in resource)
			{
				SystemMessage.ResourceReward resourceReward = new SystemMessage.ResourceReward()
				{
					resourceName = entry.Key.ToString(),
					amount = int.Parse(entry.Value.ToString()),
				};
				this._reward.resources.Add(resourceReward);					
			}
		}
		
		// The item list is built again here; it replaces the list made above with the same
		// entries.
		if (rewardContent.ContainsKey("item"))
		{
			_reward.items = new List<SystemMessage.ItemReward>();
			Hashtable item = rewardContent["item"] as Hashtable;
			foreach (DictionaryEntry entry in item)
			{
				SystemMessage.ItemReward itemReward = new SystemMessage.ItemReward()
				{
					internalID = int.Parse(entry.Key.ToString()),
					amount = int.Parse(entry.Value.ToString()),
				};
				this._reward.items.Add(itemReward);
			}
		}
		
		if (rewardContent.ContainsKey("gold"))
		{
			// A gold value that is not an int logs an error and leaves the reward at 0 instead of
			// aborting.
			int value = 0;
			try
			{
				value = int.Parse(rewardContent["gold"].ToString());
			}
			catch
			{
				D.error("Mail gold is not int num");
			}
			this._reward.goldReward = new SystemMessage.GoldReward()
			{
				amount = value
			};
		}
	}
	
	private void UpdateResources()
	{
		if (_reward != null)
		{
			var resources = _reward.resources;
			if (resources != null)
			{
				for (var i = 0; i < resources.Count; ++i)
				{
					// Each entry clones the rewardRender template under the grid and activates it,
					// since the template itself may be inactive.
					var temp = NGUITools.AddChild(grid.gameObject, rewardRender);
					temp.SetActive(true);
					var render = temp.GetComponent<RewardRender>();
					render.Feed(resources[i]);
					rewardsrenders.Add(render);
				}
			}
		}
	}
	
	private void UpdateGold()
	{
		if (_reward != null)
		{
			var gold = _reward.goldReward;
			if (gold != null)
			{
				var temp = NGUITools.AddChild(grid.gameObject, rewardRender);
				temp.SetActive(true);
				var render = temp.GetComponent<RewardRender>();
				render.Feed(gold);
				rewardsrenders.Add(render);
			}
		}
	}
	
	/// <summary>
	/// Destroys only the renderers tracked in rewardsrenders, leaving the template untouched.
	/// </summary>
	private void Clean()
	{
		foreach (var v in rewardsrenders)
		{
			UnityEngine.Object.Destroy(v.gameObject);
		}
		rewardsrenders.Clear();
	}
	
	private void UpdateItems()
	{
		if (_reward != null)
		{
			var items = _reward.items;
			if (items != null)
			{
				for (var i = 0; i < items.Count; ++i)
				{
					var temp = NGUITools.AddChild(grid.gameObject, rewardRender);
					temp.SetActive(true);
					var render = temp.GetComponent<RewardRender>();
					render.Feed(items[i]);
					rewardsrenders.Add(render);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Scrolls back to the top and makes any Rigidbody on the scroll view kinematic with no
	/// gravity. It then re-shows the troop template and destroys pooled objects, detaching each
	/// first so it leaves the hierarchy before destruction.
	/// </summary>
	private void Reset()
	{
		sv.ResetPosition();
		Rigidbody rbd = sv.transform.GetComponent<Rigidbody>();
		if (null != rbd)
		{
			rbd.isKinematic = true;
			rbd.useGravity = false;
		}
		HideTemplate(false);
		foreach (var i in pool)
		{
			i.transform.parent = null;
			PrefabManagerEx.Instance.Destroy(i);
		}
		pool.Clear();
	}
	
	private void HideTemplate(bool hide)
	{
		trooptemplate.SetActive(!hide);
	}
	public void GotokingdomBoss()
	{
		// k, x and y are stored as strings in the report and must parse as ints.
		GoToTargetPlace(int.Parse(kbrc.k),int.Parse(kbrc.x),int.Parse(kbrc.y));
	}
	
	/// <summary>
	/// The button is disabled before the request so a second click cannot send another claim while
	/// one is pending.
	/// </summary>
	protected void HandleReceiveBtnClick()
	{
		receiveBtn.isEnabled = false;
		this.CancelInvoke();
		PlayerData.inst.mail.API.GainAttachment((int)warMessage.category, warMessage.mailID, this.GainAttachmentCallBack);
	}
	
	protected void GainAttachmentCallBack(bool ok, object obj)
	{
		if(ok)
		{
			warMessage.attachment_status=2;
			CollectRewards();
		}
	}
	
	private void CollectRewards()
	{	
		// Re-reads the raw attachment and round-trips it through JSON to get typed RewardData for
		// the item animation. Resources are taken from the already parsed _reward instead.
		Hashtable attachment = param.mail.data["attachment"] as Hashtable;
		if (null==attachment)
			return;
		
		
		string attachmentjson = Utils.Object2Json(attachment);
		RewardData rd = JsonReader.Deserialize<RewardData>(attachmentjson);
		
		List<IconData> datalist = new List<IconData>();
		if (null != rd.item)
		{
			// The animator's queue is cleared only when there are items; resources are appended
			// after this.
			RewardsCollectionAnimator.Instance.Clear();
			foreach (KeyValuePair<string, int> kvp in rd.item)
			{    
				int internalid = int.Parse(kvp.Key);
				int count = kvp.Value;
				
				ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(internalid);
				ItemRewardInfo.Data itemData = new ItemRewardInfo.Data();
				itemData.icon = itemInfo.ImagePath;
				itemData.count = count;
				RewardsCollectionAnimator.Instance.items.Add(itemData);
			}
		}
		
		if(null!= _reward.resources)
		{
			for(int i=0;i<_reward.resources.Count;i++)
			{
				ResRewardsInfo.Data resdata = new ResRewardsInfo.Data();
				resdata.count = _reward.resources[i].amount;
				// Only food, wood, ore and silver are mapped; any other name keeps the default
				// ResType.
				switch(_reward.resources[i].resourceName)
				{
				case "food":
					resdata.rt = ResRewardsInfo.ResType.Food;
					break;
				case "wood":
					resdata.rt = ResRewardsInfo.ResType.Wood;
					break;
				case "ore":
					resdata.rt = ResRewardsInfo.ResType.Ore;
					break;
				case "silver":
					resdata.rt = ResRewardsInfo.ResType.Silver;
					break;
				}
				RewardsCollectionAnimator.Instance.Ress.Add(resdata);
			}
		}
		RewardsCollectionAnimator.Instance.CollectItems(false);
		RewardsCollectionAnimator.Instance.CollectResource(false);
	}
	
	/// <summary>
	/// param is read after base.OnShow, and ConfigReward must run before Init because Init's
	/// UpdateReward reads _reward.
	/// </summary>
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		warMessage = param.mail as WarMessage;
		string json = Utils.Object2Json(param.hashtable);
		kbrc = JsonReader.Deserialize<KingdomBossReportContent>(json);
		ConfigReward();
		Init();
	}
	
	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		Reset();
	}
}
