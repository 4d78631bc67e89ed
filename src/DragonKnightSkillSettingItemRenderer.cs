/*
 * One row in the active-skill setting list, showing a talent's name, description and icon. It also
 * shows a hint when the current dungeon data has that talent assigned. SetData subscribes to
 * dungeon data updates so the hint refreshes when the data changes. ClearData unsubscribes, and
 * the owning popup calls it before returning the row to its pool.
 */
using UnityEngine;
using DB;

public class DragonKnightSkillSettingItemRenderer : MonoBehaviour
{
    public UITexture skillTexture;
    public UILabel skillName;
    public UILabel skillHintText;
    public UILabel skillAssignedHint;   // if the skill is exists in the assigned list

    private DragonKnightTalentInfo _talentInfo;
    public DragonKnightTalentInfo TalentInfo
    {
        get { return _talentInfo; }
        set { _talentInfo = value; }
    }

    /// <summary>
    /// Pair each call with ClearData, since each call adds one more subscription to the dungeon
    /// update event.
    /// </summary>
    public void SetData(DragonKnightTalentInfo talentInfo)
    {
        _talentInfo = talentInfo;
        AddEventHandler();
        UpdateUI();
    }

    public void ClearData()
    {
        RemoveEventHandler();
    }

    private void AddEventHandler()
    {
        DBManager.inst.DB_DragonKnightDungeon.onDataUpdate += OnDungeonDataUpdated;
    }

    private void RemoveEventHandler()
    {
        DBManager.inst.DB_DragonKnightDungeon.onDataUpdate -= OnDungeonDataUpdated;
    }

    private void OnDungeonDataUpdated(DB.DragonKnightDungeonData dungeonData)
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        if (_talentInfo == null)
        {
            return;
        }

        skillName.text = _talentInfo.LocName;
        
        // action desc
        skillHintText.text = _talentInfo.LocDescription;

        // The icon is rebuilt only when no texture is set or its name differs from the talent's
        // image name, so repeated updates don't reload it.
        if (skillTexture.mainTexture == null || skillTexture.mainTexture.name != _talentInfo.image)
        {
            BuilderFactory.Instance.HandyBuild(skillTexture, _talentInfo.imagePath);
        }
        
        var currentDungeonData = DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData();
        // The hint stays hidden when there is no dungeon data.
        NGUITools.SetActive(skillAssignedHint.gameObject, currentDungeonData != null && currentDungeonData.IsSkillAssigned(_talentInfo.internalId));
    }
}
