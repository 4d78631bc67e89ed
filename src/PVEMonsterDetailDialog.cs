/*
 * Shows the details of a monster tile on the world map: its coordinates, level and name,
 * recommended power, spirit cost, five reward slots and a 3D model of the monster. OnShow finds
 * the tile at the passed coordinate, spawns a preview copy from previewPrefab and fills the labels
 * through UpdateUI. OnHide unsubscribes the per-second handler, then destroys that preview and
 * clears the rewards. The attack button opens the march allocation dialog only after a march-slot
 * check and a spirit check. The find button asks the server for a nearby monster and moves the map
 * there.
 */
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using DB;

public class PVEMonsterDetailDialog : Dialog
{
    public UILabel title;
    public UILabel desc;
    public UILabel labelX;
    public UILabel labelY;
    public UILabel power;
    public UITexture monsterIcon;
    public RewardNormalItem[] rewardItems;
    public UILabel spirit;
    public UIButton attackBt;
    public UILabel normalTip;

    /// <summary>
    /// Template copied on every OnShow; the copy, not the prefab, holds the model and is destroyed
    /// in Clear.
    /// </summary>
    public PVEMonsterPreview previewPrefab;

    public class Parameter : Dialog.DialogParameter
    {
        public Coordinate coordinate;
    }

    private Coordinate _targetLocation;
    private TileData _tileData;
    private GameObject monster;
    private PVEMonsterPreview preview;
    /// <summary>
    /// True when the player's monster level is high enough for this encounter; it decides whether
    /// the attack button or normalTip is visible.
    /// </summary>
    private bool _open;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter data = orgParam as Parameter;
        if (orgParam != null)
        {
            _targetLocation = data.coordinate;
            _tileData = PVPMapData.MapData.GetReferenceAt(_targetLocation);
        }

        // A fresh copy is made on each show, so Clear must run on hide or the copies pile up.
        monster = GameObject.Instantiate(previewPrefab.gameObject) as GameObject;
        NGUITools.SetActive(monster, true);
        preview = monster.GetComponent<PVEMonsterPreview>();
        // SetLayer moves the copy and all its children onto the UI3D layer.
        NGUITools.SetLayer(monster, LayerMask.NameToLayer("UI3D"));
        // The model loads asynchronously, so it may appear after UpdateUI has already filled the
        // labels.
        preview.InitializeCharacter(_tileData);

        UpdateUI();
    }

    private void AddEventHandler()
    {
        // Pairs with RemoveEventHandler, which OnHide calls.
        Oscillator.Instance.secondEvent += OnSecond;
    }

    //每秒更新一次当前界面
    private void OnSecond(int serverTime)
    {
        // Rechecks the level gate on each tick, then closes the dialog once the tile reports an
        // owner and a Value of zero or less.
        CheckAttack();

        if(_tileData != null)
        {
            if (_tileData.OwnerID > 0 && _tileData.Value <= 0)
                OnCloseHandler();
        }
    }
    /// <summary>
    /// Repeats the level gate from UpdateUI and touches only the button and the tip.
    /// </summary>
    private void CheckAttack()
    {
        WorldEncounterData data = ConfigManager.inst.DB_WorldEncount.GetData(_tileData.ResourceId);
        if (data != null)
        {
            int level = -999;
            // If data.level doesn't parse, TryParse sets level to 0, so the check below becomes
            // monster_level >= -1.
            bool suc = int.TryParse(data.level, out level);
            if (PlayerData.inst.userData.monster_level >= level - 1) //2019-2-14需求调整为-1 10级霸王龙去攻击11级螃蟹
                _open = true;
            else
                _open = false;

            // attackBt and normalTip are always shown opposite each other.
            NGUITools.SetActive(attackBt.gameObject, _open);
            NGUITools.SetActive(normalTip.gameObject, !_open);
        }
    }
    public void OnCloseHandler()
    {
        UIManager.inst.CloseDlg(null);
    }

    public void OnInfoHandler()
    {
        UIManager.inst.OpenPopup("InfoKingdom", new InfoKingdom.Parameter() { initIndex = 1 });
    }
    public void OnFindMonsterHandler()
    {
        // Sends the map:findNearbyMaxLevelMonsterUserCanFight request; when the request fails (ret
        // is false) nothing happens.
        var param = (MessageHub.inst.GetPortByAction("map:findNearbyMaxLevelMonsterUserCanFight"));
        param.SendRequest(null, (bool ret, object orgData) =>
        {
            if (ret)
            {
                // The dialog closes on any successful reply before the payload is checked, so the
                // toast below appears with no dialog open.
                OnCloseHandler();
                var data = orgData as System.Collections.Hashtable;
                // A reply without a Hashtable payload, null included, carries no location; the
                // toast then names level monster_level + 1, e.g. 11 for a level 10 player.
                if (data is Hashtable)
                {
                    Coordinate location = new Coordinate();

                    // world_id, map_x and map_y fill K, X and Y of the coordinate the map jumps
                    // to.
                    DatabaseTools.UpdateData(data, "world_id", ref location.K);
                    DatabaseTools.UpdateData(data, "map_x", ref location.X);
                    DatabaseTools.UpdateData(data, "map_y", ref location.Y);
                    PVPSystem.Instance.Map.GotoLocation(location, true);
                }
                else
                {
                    UIManager.inst.toast.Show(string.Format(Utils.XLAT("toast_no_monster_nearby"), (PlayerData.inst.userData.monster_level + 1)), null, 4f, false);
                }
            }
        }, true);
    }
    /// <summary>
    /// Destroying the preview copy also destroys the model that PVEMonsterPreview parented under
    /// it.
    /// </summary>
    private void Clear()
    {
        for (int i = 0; i < rewardItems.Length; i++)
        {
            rewardItems[i].Clear();
        }
        GameObject.Destroy(monster);
        preview = null;
    }
    private void RemoveEventHandler()
    {
        // Unsubscribes only while Oscillator.IsAvailable is true, so hiding never reaches
        // Oscillator.Instance when it reports unavailable.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }
    private void UpdateUI()
    {
        // Without tile data nothing is filled and the labels stay unchanged.
        if (_tileData == null)
            return;

        // A foreigner outside InHeitudi can never attack; in every other case the button is
        // enabled only when the tile's kingdom K matches the kingdom of the player's city.
        if (PVPSystem.Instance.Map.IsForeigner() && !PVPMap.InHeitudi(_targetLocation))
        {
            attackBt.isEnabled = false;
        }
        else
        {
            attackBt.isEnabled = _tileData.Location.K == PlayerData.inst.playerCityData.cityLocation.K;
        }


        WorldEncounterData data = ConfigManager.inst.DB_WorldEncount.GetData(_tileData.ResourceId);

        labelX.text = _targetLocation.X.ToString();
        labelY.text = _targetLocation.Y.ToString();
        if (data != null)
        {
            int level = -999;
            // An unparsable level reads as 0 here, so the title then shows level 0.
            bool suc = int.TryParse(data.level, out level);
            if (PlayerData.inst.userData.monster_level >= level - 1) //2019-2-14需求调整为-1 10级霸王龙去攻击11级螃蟹
                _open = true;
            else
                _open = false;
            desc.text = data.Desc;
            if (title != null)
            {
                string name = data.Name;
                title.text = Utils.XLAT("id_lv") + level + " " + name;
            }
            power.text = data.recommended_power.ToString();

            // The spirit cost is cost_energy after DB_BenefitCalc.GetFinalData applies
            // calc_monster_spirit_cost; AttackHandler recomputes the same figure for its check and
            // for the march dialog.
            int costValue = ConfigManager.inst.DB_BenefitCalc.GetFinalData(data.cost_energy, "calc_monster_spirit_cost");
            spirit.text = costValue.ToString();
            // rewardItems needs at least five entries; each one gets a localized name and an image
            // path under Utils.GetUITextPath().
            rewardItems[0].SetData(RewardNormalItem.RewardType.item, I2.Loc.ScriptLocalization.Get(data.reward_display_name_1), Utils.GetUITextPath() + data.reward_display_image_1); 
            rewardItems[1].SetData(RewardNormalItem.RewardType.item, I2.Loc.ScriptLocalization.Get(data.reward_display_name_2), Utils.GetUITextPath() + data.reward_display_image_2); 
            rewardItems[2].SetData(RewardNormalItem.RewardType.item, I2.Loc.ScriptLocalization.Get(data.reward_display_name_3), Utils.GetUITextPath() + data.reward_display_image_3); 
            rewardItems[3].SetData(RewardNormalItem.RewardType.item, I2.Loc.ScriptLocalization.Get(data.reward_display_name_4), Utils.GetUITextPath() + data.reward_display_image_4); 
            rewardItems[4].SetData(RewardNormalItem.RewardType.item, I2.Loc.ScriptLocalization.Get(data.reward_display_name_5), Utils.GetUITextPath() + data.reward_display_image_5); 

            DB.HeroData hero = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);

            // Red marks a cost the hero's current spirit can't pay, e.g. 8 spirit against a cost
            // of 10.
            if (hero.spirit < costValue)
            {
                spirit.color = Color.red;
            }
            else
            {
                spirit.color = Color.white;
            }
            Dictionary<string, string> param = new Dictionary<string, string>();
            // The tip names the level one above the player's monster level, which is the highest
            // level the attack gate allows.
            param.Add("num", (PlayerData.inst.userData.monster_level + 1) + "");
            normalTip.text = I2.Loc.ScriptLocalization.GetWithPara("monster_attack_recommended_monster_level_description", param, true);
            NGUITools.SetActive(attackBt.gameObject, _open);
            NGUITools.SetActive(normalTip.gameObject, !_open);
        }
    }

    /// <summary>
    /// The checks run in order, a free march slot first and then enough spirit; the first failure
    /// shows its message and stops.
    /// </summary>
    public void AttackHandler()
    {
        // E.g. with 3 marches out and marchSlot at 3, no new march can start.
        if (DBManager.inst.DB_March.marchOwner.Count >= PlayerData.inst.playerCityData.marchSlot)
        {
            GameEngine.Instance.marchSystem.ShowMaxMarchSlotMessage();
            return;
        }

        DB.HeroData metadata = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        WorldEncounterData data = ConfigManager.inst.DB_WorldEncount.GetData(_tileData.ResourceId);

        if (data != null)
        {
            int costValue = ConfigManager.inst.DB_BenefitCalc.GetFinalData(data.cost_energy, "calc_monster_spirit_cost");
            if (metadata.spirit < costValue)
            {
                UIManager.inst.toast.Show(I2.Loc.ScriptLocalization.Get("monster_attack_not_enough_stamina_description"), null, 4f, false);
                return;
            }
        }
        else
        {
            // Without encounter config the click does nothing.
            return;
        }

        // The march dialog gets the target coordinate and the recomputed spirit cost.
        UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
        {
            location = _targetLocation,
            marchType = MarchAllocDlg.MarchType.monsterAttack,
            energyCost = ConfigManager.inst.DB_BenefitCalc.GetFinalData(data.cost_energy, "calc_monster_spirit_cost")
        }, true, true, true);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        RemoveEventHandler();
        Clear();
    }
}
