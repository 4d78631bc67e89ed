/*
 * Shows the player's dragon knight profile: before summoning, a gender choice with a character
 * preview and a summon button; after summoning, level, XP bar, talent points, name and a table of
 * stat rows. Opening refreshes once, detaches the preview from the dialog and subscribes to dragon
 * knight data changes, which OnClose destroys and unsubscribes. Gender toggles and data changes
 * only raise needRefresh, and Update then runs a single Refresh on the next frame. Refresh always
 * reloads the record and level config (InitData) before rebuilding widgets (UpdateUI), because the
 * drawing code reads the level fields that InitData sets.
 */
using DB;
using System;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

public class DragonKnightProfileDlg : Dialog
{
    public const string DIALOG_TYPE = "DragonKnight/DragonKnightProfileDlg";

    /// <summary>
    /// Level config for the knight's current level; read by UpdateSummonUI as the baseline for the
    /// XP bar.
    /// </summary>
    private DragonKnightLevelInfo currentLevelInfo;

    /// <summary>
    /// Null when the knight is at the maximum level, which is how UpdateSummonUI chooses the
    /// full-bar display.
    /// </summary>
    private DragonKnightLevelInfo nextLevelInfo;

    /// <summary>
    /// Raised by the event handlers and cleared in Update, so several changes in one frame cost
    /// only one Refresh.
    /// </summary>
    private bool needRefresh;

    /// <summary>
    /// Null means no knight has been summoned yet, which selects the unsummoned panel in UpdateUI.
    /// </summary>
    private DragonKnightData dragonKnightData;

    [SerializeField]
    private DragonKnightProfileDlg.XpComponent xpComponent;

    public GameObject summoned;

    public GameObject unSummon;

    public UILabel talentPointLabel;

    public UILabel dragonKnightNameLabel;

    public UILabel dragonKnightLevel;

    public Icon contentTemplate;

    public Icon titleTemplate;

    public UITable detailTable;

    public DragonKnightPreview preview;

    public UILabel skillBtnLabel;

    public Transform portrait;

    public UIToggle maleToggle;

    public UIToggle femaleToggle;

    /// <summary>
    /// Width/height ratio of a 16:9 screen, against which AdjustResolution sizes the summon effect.
    /// </summary>
    private const float DEFAULT_DESIGN_RATIO = 1.7777778f;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        this.Refresh();
        // With no parent the preview no longer belongs to the dialog's hierarchy, which is why
        // OnClose destroys it explicitly.
        this.preview.transform.parent = null;
        this.preview.transform.localPosition = Vector3.zero;
        this.preview.transform.localScale = Vector3.one;
        // Preselects male when nothing is summoned, since GetGender reads these toggles for the
        // preview and the summon request.
        if (this.dragonKnightData == null)
        {
            this.maleToggle.Set(true);
        }
        // Paired with the removal in OnClose; without it the handler would keep flagging refreshes
        // after the dialog closes.
        DBManager.inst.DB_DragonKnight.onDataChanged += OnDragonKnightDataChanged;
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        UnityEngine.Object.Destroy(this.preview.gameObject);
        DBManager.inst.DB_DragonKnight.onDataChanged -= OnDragonKnightDataChanged;
    }

    /// <summary>
    /// Only flags; on the next Update, Refresh rebuilds the unsummoned preview with the newly
    /// chosen gender.
    /// </summary>
    public void OnGenderChanged()
    {
        this.needRefresh = true;
    }

    /// <summary>
    /// The argument is ignored; Refresh rereads the record itself.
    /// </summary>
    private void OnDragonKnightDataChanged(DragonKnightData dragonKnightData)
    {
        this.needRefresh = true;
    }

    private void Update()
    {
        if (this.needRefresh)
        {
            this.needRefresh = false;
            this.Refresh();
        }
    }

    /// <summary>
    /// Male wins if both toggles are on; Unknown is returned only when neither is on.
    /// </summary>
    private DragonKnightGender GetGender()
    {
        DragonKnightGender result;
        if (this.maleToggle.value)
        {
            result = DragonKnightGender.Male;
        }
        else
        {
            if (this.femaleToggle.value)
            {
                result = DragonKnightGender.Female;
            }
            else
            {
                result = DragonKnightGender.Unknown;
            }
        }
        return result;
    }

    private string GetGenderString()
    {
        // Unknown is sent as "m", so the server only ever receives "f" or "m".
        return (this.GetGender() == DragonKnightGender.Female) ? "f" : "m";
    }

    /// <summary>
    /// Summoning requires a dragon and, when the config entry exists, a dragon level at least equal
    /// to its ValueInt; without the entry, owning any dragon suffices. Otherwise message 2041080 is
    /// shown and nothing is sent.
    /// </summary>
    public void OnSummonBtnClick()
    {
        GameConfigInfo limitConfig = ConfigManager.inst.DB_GameConfig.GetData("dragon_knight_summon_limit");
        if (PlayerData.inst.dragonData == null || (limitConfig != null && PlayerData.inst.dragonData.Level < limitConfig.ValueInt))
        {
            Utils.ShowException(2041080);
        }
        else
        {
            Hashtable postData = new Hashtable();
            postData["gender"] = this.GetGenderString();
            MessageHub.inst.GetPortByAction("DragonKnight:summon").SendRequest(postData, delegate (bool ret, object data)
        {
            // A failed request does nothing here.
            if (ret)
            {
                AudioManager.Instance.StopAndPlaySound("sfx_dragon_knight_summon_spirit");
                IVfx vfx = VfxManager.Instance.Create("Prefab/VFX/fx_dragon_rider_advance1");
                vfx.Play(this.portrait);
                // Shrinks the effect on screens narrower than 16:9 so it fits the portrait.
                DragonKnightProfileDlg.ScaleShurikenSystems(vfx.gameObject, DragonKnightProfileDlg.AdjustResolution());
                Animator animator = this.preview.GetComponentInChildren<Animator>();
                if (animator)
                {
                    animator.CrossFade("Attack", 0.01f);
                }
                // Refreshes at once rather than through needRefresh so the summoned panel replaces
                // the gender choice immediately.
                this.Refresh();
                // Starts the tutorial from its saved record point unless tutorials are skipped or
                // that record point reads "finished".
                if (!NewTutorial.skipTutorial)
                {
                    string recordPoint = NewTutorial.Instance.GetRecordPoint("Tutorial_pre_dragon_rider");
                    if ("finished" != recordPoint)
                    {
                        NewTutorial.Instance.InitTutorial("Tutorial_pre_dragon_rider");
                        NewTutorial.Instance.LoadTutorialData(recordPoint);
                    }
                }
            }
        }, true);
        }
    }

    /// <summary>
    /// Scale factor for effects: 1920x1080 gives 1.7778, clamped to 1; 1024x768 gives 1.3333 /
    /// 1.7778 = 0.75. Wider screens are clamped to 1, so effects are never enlarged. Multiplying by
    /// 1f avoids integer division.
    /// </summary>
    private static float AdjustResolution()
    {
        float aspectRatio = Screen.width * 1f / Screen.height;
        float scale = aspectRatio / DEFAULT_DESIGN_RATIO;
        if (aspectRatio >= DEFAULT_DESIGN_RATIO)
        {
            scale = 1f;
        }
        return scale;
    }

    /// <summary>
    /// Multiplies values in place, so scaling the same object twice compounds. Renderers are
    /// collected only from active objects, particle systems also from inactive ones; each system is
    /// stopped before its start values change, cleared to drop particles emitted at the old size,
    /// then replayed.
    /// </summary>
    private static void ScaleShurikenSystems(GameObject go, float scaleFactor)
    {
        ParticleSystemRenderer[] renderers = go.GetComponentsInChildren<ParticleSystemRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            ParticleSystemRenderer particleSystemRenderer = renderers[i];
            particleSystemRenderer.cameraVelocityScale *= scaleFactor;
            particleSystemRenderer.lengthScale *= scaleFactor;
            particleSystemRenderer.velocityScale *= scaleFactor;
        }
        ParticleSystem[] particleSystems = go.GetComponentsInChildren<ParticleSystem>(true);
        for (int j = 0; j < particleSystems.Length; j++)
        {
            ParticleSystem particleSystem = particleSystems[j];
            particleSystem.Stop();
            particleSystem.startSpeed *= scaleFactor;
            particleSystem.startSize *= scaleFactor;
            particleSystem.gravityModifier *= scaleFactor;
            particleSystem.Clear();
            particleSystem.Play();
        }
    }

    public void OnChangeNameBtnClick()
    {
        UIManager.inst.OpenPopup(DragonKnightProfileRenamePopup.POPUP_TYPE, null);
    }

    public void OnTalentBtnClidk()
    {
        UIManager.inst.OpenDlg("DragonKnight/DragonKnightTalentTreeDlg", null, true, true, true);
    }

    public void OnSkillBtnClick()
    {
        UIManager.inst.OpenDlg("DragonKnight/DragonKnightSkillDlg", null, true, true, true);
    }

    /// <summary>
    /// InitData must run before UpdateUI, which reads the data and level fields it sets.
    /// </summary>
    private void Refresh()
    {
        this.InitData();
        this.UpdateUI();
    }

    private void InitData()
    {
        // Record key 0, the same key the equipment button uses. When null, the level fields keep
        // their previous values and are not read.
        this.dragonKnightData = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0L);
        if (this.dragonKnightData != null)
        {
            this.currentLevelInfo = ConfigManager.inst.DB_DragonKnightLevel.GetByLevel(this.dragonKnightData.Level);
            if (this.dragonKnightData.Level < ConfigManager.inst.DB_DragonKnightLevel.DragonKnightMaxLevel)
            {
                this.nextLevelInfo = ConfigManager.inst.DB_DragonKnightLevel.GetByLevel(this.dragonKnightData.Level + 1);
            }
            else
            {
                this.nextLevelInfo = null;
            }
        }
    }

    private void UpdateUI()
    {
        // Both panels are hidden first so exactly one ends up visible; the preview lights are on
        // only when a knight exists.
        this.summoned.SetActive(false);
        this.unSummon.SetActive(false);
        this.preview.SetLightEnable(this.dragonKnightData != null);
        if (this.dragonKnightData == null)
        {
            this.UpdateUnSummonUI();
        }
        else
        {
            this.UpdateSummonUI();
        }
    }

    private void UpdateSummonUI()
    {
        this.summoned.SetActive(true);
        // Clears old rows first; otherwise every refresh would append another copy of the stat
        // table.
        UIUtils.ClearTable(this.detailTable);
        if (this.nextLevelInfo != null)
        {
            // totalExperience is a cumulative threshold, so progress is measured from the current
            // level's start. Example: current 1000, next 1500, XP 1200 gives "200/500" and a
            // slider of 0.4.
            long xpInLevel = this.dragonKnightData.XP - this.currentLevelInfo.totalExperience;
            long xpForLevel = this.nextLevelInfo.totalExperience - this.currentLevelInfo.totalExperience;
            this.xpComponent.xpValue.text = xpInLevel + "/" + xpForLevel;
            this.xpComponent.slider.value = (float)xpInLevel / (float)xpForLevel;
        }
        else
        {
            // At max level the bar is full and shows the span of the last level, e.g. totals 5000
            // and 4200 for the previous level give "800/800". This needs config for level - 1.
            this.xpComponent.slider.value = 1f;
            DragonKnightLevelInfo previousLevelInfo = ConfigManager.inst.DB_DragonKnightLevel.GetByLevel(this.dragonKnightData.Level - 1);
            long lastLevelXp = this.currentLevelInfo.totalExperience - previousLevelInfo.totalExperience;
            this.xpComponent.xpValue.text = lastLevelXp + "/" + lastLevelXp;
        }
        this.dragonKnightLevel.text = this.dragonKnightData.Level.ToString();
        this.talentPointLabel.text = ScriptLocalization.GetWithMultyContents("dragon_knight_talent_points_num", true, new string[]
        {
            this.dragonKnightData.TalentPoint.ToString()
        });
        // The skill label uses its localised text with no arguments.
        this.skillBtnLabel.text = ScriptLocalization.GetWithMultyContents("dragon_knight_skill_points_num", true, new string[0]);
        this.dragonKnightNameLabel.text = Utils.XLAT(this.dragonKnightData.Name);
        this.AddBacicPlayerprofileInfo("dragon_knight");
        this.detailTable.Reposition();
        this.preview.InitializeCharacter(this.dragonKnightData.Gender);
    }

    private void UpdateUnSummonUI()
    {
        this.unSummon.SetActive(true);
        this.preview.InitializeCharacter(this.GetGender());
    }

    /// <summary>
    /// Adds a title row, then one row per config entry of the category in ascending oder, each
    /// showing the entry's name and the value from DisplayContent. Sort reorders the list returned
    /// by the config lookup in place.
    /// </summary>
    private void AddBacicPlayerprofileInfo(string category)
    {
        this.AddInfoTitle(category);
        List<ConfigDragonKnightProfileInfo> dragonKnightProfileInfoByCategory = ConfigManager.inst.DB_DragonKnightProfile.GetDragonKnightProfileInfoByCategory(category);
        dragonKnightProfileInfoByCategory.Sort(delegate (ConfigDragonKnightProfileInfo x, ConfigDragonKnightProfileInfo y)
        {
            return x.oder.CompareTo(y.oder);
        });
        for (int i = 0; i < dragonKnightProfileInfoByCategory.Count; i++)
        {
            ConfigDragonKnightProfileInfo configDragonKnightProfileInfo = dragonKnightProfileInfoByCategory[i];
            // Rows are clones of contentTemplate under detailTable; each clone is activated
            // explicitly so it shows even if the template is inactive.
            GameObject row = NGUITools.AddChild(this.detailTable.gameObject, this.contentTemplate.gameObject);
            row.SetActive(true);
            row.GetComponent<Icon>().FeedData(new IconData(null, new string[]
            {
            configDragonKnightProfileInfo.Name,
            this.DisplayContent(configDragonKnightProfileInfo)
            }));
        }
    }

    /// <summary>
    /// Benefit entries parse their attribute name into the enum and compute it; Enum.Parse throws
    /// on a name the enum lacks. Other entries are matched by ID against four out-of-battle stats,
    /// and any other ID or an empty attribute yields an empty string.
    /// </summary>
    private string DisplayContent(ConfigDragonKnightProfileInfo info)
    {
        string result;
        if (info.isBenefit)
        {
            if (!string.IsNullOrEmpty(info.attribute))
            {
                DragonKnightAttibute.Type type = (DragonKnightAttibute.Type)Enum.Parse(typeof(DragonKnightAttibute.Type), info.attribute);
                result = AttributeCalcHelper.Instance.CalcDragonKnightAttribute(type, null).ToString();
            }
            else
            {
                result = string.Empty;
            }
        }
        else
        {
            if (info.ID == "dragon_knight_attack")
            {
                result = AttributeCalcHelper.Instance.DragonKnightOutBattleAttackAttribute.ToString();
            }
            else
            {
                if (info.ID == "dragon_knight_defence")
                {
                    result = AttributeCalcHelper.Instance.DragonKnightOutBattleDefenceAttribute.ToString();
                }
                else
                {
                    if (info.ID == "dragon_knight_health")
                    {
                        result = AttributeCalcHelper.Instance.DragonKnightOutBattleHealthAttribute.ToString();
                    }
                    else
                    {
                        if (info.ID == "dragon_knight_magic")
                        {
                            result = AttributeCalcHelper.Instance.DragonKnightOutBattleMagicAttackAttribute.ToString();
                        }
                        else
                        {
                            result = string.Empty;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The localisation key is built from the category, e.g. "dragon_knight" becomes
    /// "lord_details_dragon_knight_subtitle".
    /// </summary>
    private void AddInfoTitle(string title)
    {
        GameObject titleRow = NGUITools.AddChild(this.detailTable.gameObject, this.titleTemplate.gameObject);
        titleRow.SetActive(true);
        titleRow.GetComponent<Icon>().FeedData(new IconData(null, new string[]
        {
            Utils.XLAT(string.Format("lord_details_{0}_subtitle", title))
        }));
    }

    /// <summary>
    /// Collects the inventory entry for each equipped item ID from the dragon knight bag and opens
    /// the effect popup with an empty artifact list; does nothing when no knight exists.
    /// </summary>
    public void OnButtonViewEquipmentEffectClicked()
    {
        DragonKnightData dragonKnightData = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0L);
        if (dragonKnightData != null)
        {
            DB.HeroEquipments equipments = dragonKnightData.equipments;
            List<int> allEquipments = equipments.GetAllEquipments();
            List<InventoryItemData> inventoryItems = new List<InventoryItemData>();
            foreach (int equipmentId in allEquipments)
            {
                inventoryItems.Add(DBManager.inst.GetInventory(BagType.DragonKnight).GetMyItemByItemID(equipmentId));
            }
            List<ArtifactData> artifacts = new List<ArtifactData>();
            EquipmentEffectPopup.Parameter parameter = new EquipmentEffectPopup.Parameter
            {
                BagType = BagType.DragonKnight,
                AllInventoryItemData = inventoryItems,
                AllArtifactData = artifacts
            };
            UIManager.inst.OpenPopup("Equipment/EquipmentEffectPopup", parameter);
        }
    }

    /// <summary>
    /// Serializable so the slider and label can be assigned in the inspector through the
    /// xpComponent field.
    /// </summary>
    [Serializable]
    protected class XpComponent
    {
        public UISlider slider;
        public UILabel xpValue;
    }
}
