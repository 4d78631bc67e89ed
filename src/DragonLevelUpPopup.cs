/*
 * Shows the reward for a new dragon level. OnShow pauses the tutorial, then fills in the boost
 * gained over the previous level, up to three reward items, up to two skill groups unlocked at
 * this level, and the number of new skill slots. It then mounts a dragon view, records the level
 * in local stats and reports it to the server. Closing queues the reward-collection animation,
 * disposes the dragon view, resumes the tutorial and calls back into CitadelSystem. Level config
 * is looked up by "dragon_level_" plus the level.
 */
using UnityEngine;
using System.Collections;
using System;
using UI;
using System.Collections.Generic;

public class DragonLevelUpPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public int level;
    }

    private int curLevel;
    [Serializable]
    protected class Panel
    {
        public UILabel level;
        public UILabel lightPower;
        public UILabel darkPower;
        public UILabel notip;
        public GameObject dragonroot;

        public ItemRewardInfo unlockSlot;
        public Transform unlockSkillGroup;

        public List<UnlockSkillInfo> unlockSkills = new List<UnlockSkillInfo>(2);
        public List<ItemRewardInfo> items = new List<ItemRewardInfo>(3);

        public UITexture headerbg;
    }

    DragonView _dragonView;

    [SerializeField]
    Panel panel;

    public void OnCloseButtonClick()
    {
        // StartCoroutine runs PlayCloseAnimation up to its first yield right away, so the rewards
        // are queued before ClosePopup runs.
        StartCoroutine(PlayCloseAnimation());
        UIManager.inst.ClosePopup(ID);
    }

    public void OnDragonSkillButtonClick()
    {
        OnCloseButtonClick();
        UIManager.inst.OpenDlg("Dragon/DragonSkillDlg");
    }

    private IEnumerator PlayCloseAnimation()
    {
        DragonInfo dragonInfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfo("dragon_level_" + curLevel);
        if (dragonInfo != null)
        {
            RewardsCollectionAnimator.Instance.Clear();
            foreach (var kvp in dragonInfo.Rewards.rewards)
            {
                // Reward keys are parsed as item ids. int.Parse throws on a key that is not a
                // number.
                int itemid = int.Parse(kvp.Key);
                int itemcount = kvp.Value;
                ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemid);
                ItemRewardInfo.Data item = new ItemRewardInfo.Data();
                item.count = itemcount;
                item.icon = itemInfo.ImagePath;
                RewardsCollectionAnimator.Instance.items.Add(item);
            }
            RewardsCollectionAnimator.Instance.CollectItems(false);
        }
        yield return null;
    }

    void CreateDragon()
    {
        ReleaseDragon();
        DragonViewData dvd = DragonUtils.GetDragonViewData(PlayerData.inst.dragonData, 0);
        _dragonView = new DragonView();
        // Here the view is mounted before loading starts, and only the layer is set once the load
        // succeeds.
        _dragonView.Mount(panel.dragonroot.transform, Vector3.zero, Quaternion.Euler(Vector3.one), Vector3.one);
        _dragonView.LoadAsync(dvd, true, (bool ret, UnityEngine.Object asset) =>
        {
            if (ret)
            {
                _dragonView.SetRendererLayer(panel.dragonroot.layer);
            }
        });
        _dragonView.OnStateChange += OnDragonViewStateChange;
    }

    void OnDragonViewStateChange(SpriteView.State arg1, SpriteView.State arg2)
    {
        if (arg1 == SpriteView.State.Initialized && arg2 == SpriteView.State.Loaded)
        {
        }
    }

    private void ReleaseDragon()
    {
        if (_dragonView != null)
        {
            _dragonView.Dispose();
        }
    }

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
        TutorialManager.Instance.Pause();
        AudioManager.Instance.PlaySound("sfx_ui_dragon_levelup",false);
        // orgParam must be a Parameter, otherwise this line throws.
        curLevel = (orgParam as Parameter).level;

        // At level 1 the previous boost is 0. With a previous boost of 0.15 and 0.20 at this
        // level, both labels show the formatted 5 followed by %.
        float rootboost = 0;
        if (curLevel > 1)
        {
            DragonInfo preinfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfo("dragon_level_" + (curLevel-1));
            rootboost = preinfo.level_boost;
        }
        DragonInfo rootinfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfo("dragon_level_" + curLevel);
        panel.level.text = I2.Loc.ScriptLocalization.Get("barracks_02_uppercase_level", true) + " " + rootinfo.level;
        var boostnum = Utils.ConvertNumberToNormalString3((rootinfo.level_boost - rootboost) * 100);
        panel.lightPower.text = "+" + boostnum + "%";
        panel.darkPower.text = "+" + boostnum + "%";

        if (rootinfo.Rewards.rewards != null)
        {
            int ind = 0;
            foreach (var kvp in rootinfo.Rewards.rewards)
            {
                int itemid = int.Parse(kvp.Key);
                int itemcount = kvp.Value;
                ItemRewardInfo.Data item = new ItemRewardInfo.Data();
                ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemid);
                item.name = I2.Loc.ScriptLocalization.Get(itemInfo.Loc_Name_Id, true);
                item.icon = itemInfo.ImagePath;
                item.count = itemcount;
                item.quality = itemInfo.Quality;
				item.itemId = itemInfo.internalId;
                // panel.items needs at least three entries. Rewards beyond the third, in
                // dictionary order, are not shown.
                panel.items[ind].SeedData(item);
                ind++;
                if (ind == 3)
                {
                    break;
                }
            }
        }

        // Level 1 counts all of its slots as new. Higher levels count only the slots added over
        // the previous level.
        int unlockNum = 0;
        if (curLevel == 1)
        {
            unlockNum = rootinfo.skill_slot;
        }
        else
        {
            DragonInfo info = ConfigManager.inst.DB_ConfigDragon.GetDragonInfo("dragon_level_" + (curLevel - 1));
            unlockNum = rootinfo.skill_slot - info.skill_slot;
        }

        // Selects skills whose level-1 entry requires exactly this dragon level, meaning groups
        // that unlock now.
        var unlcokskillgroup = ConfigManager.inst.DB_ConfigDragonSkillMain.DragonSkills.FindAll(d => (curLevel == d.req_dragon_level && 1 == d.level));

        // Only two unlock widgets exist. Any further unlocked groups are not shown.
        for (int i = 0; i < 2; i++)
        {
            if (i >= unlcokskillgroup.Count)
            {
                panel.unlockSkills[i].gameObject.SetActive(false);
                continue;
            }
            UnlockSkillInfo.Data item = new UnlockSkillInfo.Data();
            var info = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupInfo(unlcokskillgroup[i].group_id);
            item.name = Utils.XLAT(info.localization_name);
            item.icon = info.IconPath;
            panel.unlockSkills[i].SeedData(item);
        }

        if (unlockNum != 0)
        {
            ItemRewardInfo.Data item2 = new ItemRewardInfo.Data();
            item2.count = unlockNum;
            panel.unlockSlot.SeedData(item2);
            panel.notip.gameObject.SetActive(false);
        }
        else
        {
            // With no new slot, the slot widget is hidden. The hint shows only if no skills unlock
            // either. Otherwise the skill group moves to the slot widget's x to take its place.
            if (unlcokskillgroup.Count == 0)
            {
                panel.notip.gameObject.SetActive(true);
            }
            else
            {
                panel.notip.gameObject.SetActive(false);
                var vp = panel.unlockSkillGroup.localPosition;
                vp.x = panel.unlockSlot.transform.localPosition.x;
                panel.unlockSkillGroup.localPosition = vp;
            }
            panel.unlockSlot.gameObject.SetActive(false);
        }

        CreateDragon();

        Hashtable param = new Hashtable();
        param["uid"] = PlayerData.inst.uid;
        param["value"] = curLevel;
        param["name"] = "last_notify_dragon_level";
        // Stores the level under "last_notify_dragon_level", stamped with NetServerTime.UpdateTime
        // scaled by 1000.
        DB.DBManager.inst.DB_Stats.Update(param, (long)(NetServerTime.inst.UpdateTime * 1000));

        PlayerData.inst.dragonController.ClaimDragonLevelup(curLevel);

        BuilderFactory.Instance.HandyBuild(panel.headerbg, "Texture/lord_level_up_banner", null);
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);

        ReleaseDragon();
        TutorialManager.Instance.Resume();
        CitadelSystem.inst.OpenDragonLevelUpPopUp();

	}
}
