/*
 * Shows a Merlin Trials battle result on top of WarReportPopup. OnShow unpacks the Parameter and
 * wraps its mail hashtable in an AbstractMailEntry for the base popup. It also sets the base flags
 * before base.OnShow and then fills the win or lose labels and textures. The win effect and the
 * sounds play only when the popup opens straight after a battle, and OnHide destroys the effect.
 * On close after a fresh battle, a loss can open the mystery store, and a win on a group's final
 * battle opens the level-complete popup once.
 */
using System.Collections;
using UnityEngine;
using UI;

public class MerlinTrialsWarReportPopup : WarReportPopup
{
    const string PVP_RESULT_WIN_VFX = "fx_AnniversaryKingWarPopup_win";
    const string VFX_PATH = "Prefab/Anniversary/";
    [SerializeField] UILabel _labelBattleResult;
    [SerializeField] UILabel _labelBattleResultDesc;
    [SerializeField] UITexture _textureBattleResult;
    [SerializeField] UITexture _textureBattleFrame;

    private Hashtable _mailData;
    private bool _winWar;
    private bool _openAfterBattle;
    private int _battleId;
    private GameObject _vfxObj;
    private string _vfxName = string.Empty;

    public override string Type
    {
        get { return "MerlinTrials/MerlinTrialsWarReportPopup";}
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        Parameter parameter = orgParam as Parameter;
        // For any other parameter type the fields keep their earlier values and the base popup
        // gets null.
        if (parameter != null)
        {
            _mailData = parameter.mailData;
            _winWar = parameter.winWar;
            _battleId = parameter.battleId;
            _openAfterBattle = parameter.openAfterBattle;
            if (_mailData != null)
            {
                AbstractMailEntry abstractMailEntry = new AbstractMailEntry();
                abstractMailEntry.ApplyData(_mailData);
                // The base popup receives both the raw hashtable and the parsed mail entry.
                parameter.hashtable = _mailData;
                parameter.mail = abstractMailEntry;
            }
        }
        _showLegend = false;
        _isMerlinTrials = true;
        base.OnShow(parameter);
        UpdateUI();
    }
    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        DeleteVFX();
    }

    public void OnCloseClicked()
    {
        UIManager.inst.ClosePopup(ID);

        // A loss offers the mystery store only while its end time for this battle is later than
        // the server time.
        if(_openAfterBattle && !_winWar && MerlinTrialsHelper.inst.GetMysteryShopEndTime(_battleId) > NetServerTime.inst.ServerTimestamp)
        {
            UIManager.inst.OpenPopup("MerlinTrials/MerlinMysteryStorePopup", new MerlinMysteryStorePopup.Parameter() { merlinTrialsMainId = _battleId });
        }

        if (_openAfterBattle && _winWar)
        {
            // The completion popup needs all three checks: the last battle of the level, the last
            // battle of the group, and a group not yet marked complete. Marking it afterwards
            // keeps the popup from showing twice.
            if (!MerlinTrialsHelper.inst.IsLastBattleOfLevel(_battleId)) return;
            if (!MerlinTrialsHelper.inst.IsLastBattleOfGroup(_battleId)) return;

            MerlinTrialsMainInfo mainInfo = ConfigManager.inst.DB_MerlinTrialsMain.Get(_battleId);

            if (MerlinTrialsHelper.inst.IsGroupComplete(mainInfo.trialId))
                return;

            MerlinTrialsLevelCompletePopup.Parameter completepara = new MerlinTrialsLevelCompletePopup.Parameter() { groupId = mainInfo.trialId };
            
            UIManager.inst.OpenPopup("MerlinTrials/MerlinLevelCompletePopup", completepara);
            MerlinTrialsHelper.inst.SetGroupComplete(mainInfo.trialId);
        }
        
    }

    void UpdateUI()
    {
        title.text = Utils.XLAT("trial_challenge_result_title");

        if (_winWar)
        {
            _labelBattleResult.text = Utils.XLAT("dragon_knight_pvp_success");
            _labelBattleResultDesc.text = Utils.XLAT("trial_challenge_success_description");
            BuilderFactory.Instance.HandyBuild(_textureBattleResult, "Texture/DragonKnight/DungeonTexture/dragon_knight_pvp_result_win", null);
            BuilderFactory.Instance.HandyBuild(_textureBattleFrame, "Texture/GUI_Textures/annv_winner", null);

            if (_openAfterBattle)
            {
                _vfxName = PVP_RESULT_WIN_VFX;
                SetVFX(_vfxName);
                AudioManager.Instance.PlaySound("sfx_dragon_knight_pvp_win", false);
            }
        }
        else
        {
            _labelBattleResult.text = Utils.XLAT("dragon_knight_pvp_fail");
            _labelBattleResultDesc.text = Utils.XLAT("trial_challenge_fail_description");
            BuilderFactory.Instance.HandyBuild(_textureBattleResult, "Texture/DragonKnight/DungeonTexture/dragon_knight_pvp_result_lose", null);
            BuilderFactory.Instance.HandyBuild(_textureBattleFrame, "Texture/GUI_Textures/annv_lost", null);
            if (_openAfterBattle)
            {
                AudioManager.Instance.PlaySound("sfx_dragon_knight_pvp_lose", false);
            }
        }
    }

    void SetVFX(string vfxUsedName)
    {
        if (!string.IsNullOrEmpty(vfxUsedName))
        {
            // Loads the prefab at VFX_PATH plus the name, then replaces _vfxObj with a clone
            // parented to the result texture. DeleteVFX therefore destroys the clone, not the
            // loaded asset.
            _vfxObj = AssetManager.Instance.HandyLoad(VFX_PATH + vfxUsedName, typeof(GameObject)) as GameObject;
            if (_vfxObj != null)
            {
                _vfxObj = GameObject.Instantiate(_vfxObj) as GameObject;
                _vfxObj.transform.parent = _textureBattleResult.transform;
                _vfxObj.transform.localPosition = Vector3.zero;
                _vfxObj.transform.localScale = Vector3.one;
            }
        }
    }

    void DeleteVFX()
    {
        _vfxName = string.Empty;
        if (_vfxObj != null)
        {
            GameObject.Destroy(_vfxObj);
            _vfxObj = null;
        }
    }

    /// <summary>
    /// Carries the battle data; mailData feeds the base popup's mail fields in OnShow.
    /// </summary>
    public class Parameter : BaseReportPopup.Parameter
    {
        public Hashtable mailData;
        public bool winWar;
        public bool openAfterBattle;
        public int battleId;
    }
}
