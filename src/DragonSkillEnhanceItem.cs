/*
 * One row of the enhance list, showing a skill group's icon, stars, lock state, extra level label
 * and reset button. SetSkillId reads all of this from config and dragon data, so calling it again
 * refreshes the row; the dialog does this after an upgrade, and the row does it after its own
 * reset. Clicks, icon taps and resets go to the owner through three delegates that it assigns.
 * PlayEnhancedEffect clones the effect template at the highest lit star.
 */
using UnityEngine;
using System.Collections;
using UI;

public class DragonSkillEnhanceItem : MonoBehaviour
{
    /// <summary>
    /// One object per star, of which the first _starLevel are active.
    /// </summary>
    [SerializeField] private GameObject[] _rootStars;
    [SerializeField] private DragonSkillIcon _skillIcon;
    [SerializeField] private UIButton _buttonReset;
    [SerializeField] private GameObject _rootUnlocked;
    [SerializeField] private UILabel _rootLocked;
    [SerializeField] private GameObject _rootSelectTag;
    [SerializeField] private GameObject _enhanceEffectTemplate;
	[SerializeField] private UILabel _labelExternalLevel;

    protected int _skillId;
    /// <summary>
    /// Cached by SetSkillId, and used by PlayEnhancedEffect to place the effect.
    /// </summary>
    protected int _starLevel;

    /// <summary>
    /// Each delegate is checked for null before it is called, so a row without an owner simply
    /// ignores events.
    /// </summary>
    public System.Action<DragonSkillEnhanceItem> OnClicked;
    public System.Action<DragonSkillEnhanceItem> OnSkillIconClicked;
    public System.Action<DragonSkillEnhanceItem> OnSkillReseted;

    void OnEnable()
    {
        // The effect template stays hidden each time the row is enabled; only its clones are ever
        // shown.
        _enhanceEffectTemplate.SetActive(false);
    }

    public int StarLevel
    {
        get
        {
            return _starLevel;
        }
    }

    public int SkillId
    {
        get
        {
            return _skillId;
        }
    }

    public void SetSkillId(int skillId)
    {
        // The id is stored before the lookup, so SkillId keeps the new value even when the config
        // entry is missing.
        _skillId = skillId;
		ConfigDragonSkillMainInfo skillInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(skillId);
        if (skillInfo == null)
        {
            return;
        }
		
		int level = DB.DBManager.inst.DB_Artifact.GetExtarLevel(PlayerData.inst.uid, skillInfo.group_id);
		// An extra level of 2 shows "+2", while zero or less clears the label.
		_labelExternalLevel.text = (level > 0? "+" + level : string.Empty);
		
        DB.DragonData dragonData = PlayerData.inst.dragonData;
        if (dragonData == null)
        {
            // Without dragon data the icon, stars, reset button and lock state keep their previous
            // values.
            D.error("no dragon data");
            return;
        }

        _skillIcon.SetSkillId(skillId);
        _starLevel = dragonData.GetSkillGroupStarLevel(skillInfo.group_id);

        for(int i = 0; i < _rootStars.Length; ++i)
        {
            // With 5 star objects and star level 2, only the first two are active.
            _rootStars[i].SetActive(i < _starLevel);
        }
		
		// Resetting is only offered once the group has at least one star.
		_buttonReset.isEnabled = _starLevel > 0;
        bool unlocked = ConfigManager.inst.DB_ConfigDragonSkillGroup.CheckDragonSkillGroupIsUnLock(skillInfo.group_id);
        _rootUnlocked.SetActive(unlocked);
        _rootLocked.gameObject.SetActive(!unlocked);
		
		ConfigDragonSkillGroupInfo groupInfo = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupInfo(skillInfo.group_id);
		// A positive learn_method selects the scroll-required text, and any other value selects
		// the generic unlock text.
		if (groupInfo != null && groupInfo.learn_method > 0)
			_rootLocked.text = Utils.XLAT("dragon_skill_scroll_required_tip");
		else
			_rootLocked.text = Utils.XLAT("dragon_skill_enhance_unlock_description");
    }

    public void SetSelected(bool selected)
    {
        _rootSelectTag.SetActive(selected);
    }

    /// <summary>
    /// Tapping the icon both shows the tip and selects the row.
    /// </summary>
    public void OnItemIconClicked()
    {
        if(OnSkillIconClicked != null)
        {
            OnSkillIconClicked(this);
        }

        if (OnClicked != null)
        {
            OnClicked(this);
        }
    }

    public void OnItemClicked()
    {
        if (OnClicked != null)
        {
            OnClicked(this);
        }
    }

    public void OnResetButtonClicked()
    {
        ShopStaticInfo shopData = ConfigManager.inst.DB_Shop.GetShopData("shopitem_dragon_skill_enhance_reset_single");
        if (shopData != null)
        {
            ConfigDragonSkillMainInfo skillInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(_skillId);
            if (skillInfo == null)
            {
                return;
            }

            // The single reset is tied to this row's group through the group_id parameter passed
            // with the popup.
            Hashtable param = new Hashtable() 
            {
                { "group_id", skillInfo.group_id },
            };

            UseOrBuyAndUseItemPopup.Parameter useItemPopupParameter = new UseOrBuyAndUseItemPopup.Parameter();
            useItemPopupParameter.param = param;
            useItemPopupParameter.itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(shopData.Item_InternalId);
            useItemPopupParameter.callback = OnResetCallback;
            useItemPopupParameter.titleText = Utils.XLAT("dragon_skill_enhance_reset_title");
            useItemPopupParameter.btnText = Utils.XLAT("id_uppercase_confirm");
            UIManager.inst.OpenPopup("UseOrBuyAndUseItemPopup", useItemPopupParameter);
        }
        else
        {
            D.error("can not find shop item: shopitem_dragon_skill_enhance_reset_single");
        }
    }

    public void PlayEnhancedEffect()
    {
        // The bounds check keeps the index valid; star level 3 places the effect on _rootStars[2].
        if(_starLevel > 0 && _starLevel <= _rootStars.Length)
        {
            GameObject temp = GameObject.Instantiate(_enhanceEffectTemplate) as GameObject;
            // The clone shares the template's parent, is moved to the star's world position, and
            // is destroyed after 3 seconds.
            temp.transform.parent = _enhanceEffectTemplate.transform.parent;
            temp.transform.position = _rootStars[_starLevel - 1].transform.position;
            temp.SetActive(true);
            GameObject.Destroy(temp, 3);
        }
    }

    protected void OnResetCallback(bool result, object data)
    {
        // The row refreshes and notifies its owner whatever the popup result is.
        SetSkillId(_skillId);
        if(OnSkillReseted != null)
        {
            OnSkillReseted(this);
        }
    }
}
