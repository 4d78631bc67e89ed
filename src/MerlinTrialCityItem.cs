/*
 * Renders one battle city on the trials map: the monster icon, its type icon, a city model built
 * from a prefab, and a lock, defeated marker or effect chosen by the monster's status. Clicking
 * the city reports a select through the owner's callback. ShowCircleMenu, called from outside,
 * opens a small animated menu whose buttons start a battle or open monster details. The attack and
 * details flows report back through the focus and battle-finish callbacks held from the item data.
 */
using UnityEngine;
using System.Collections;
using UI;

public class MerlinTrialCityItem : ComponentRenderBase
{
    const string VFX_PATH = "Prefab/VFX/MerlinTrials/fx_merlin_trail_challenged";

    public GameObject _circleMenuGO;
    public GameObject _groupBg;
    public UIButton _attackBtn;
    public UIButton _checkBtn;
    public GameObject _monsterGo;
    public UITexture _monsterIcon;
    public UISprite _monsterTypeIcon;
    public GameObject _monsterKilled;
    public GameObject _lockGo;
    public GameObject _cityRoot;
    public UILabel _attackLabel;
    public UILabel _viewLabel;

    /// <summary>
    /// Changed only by Init and ShowCircleMenu; it decides whether a city click selects or
    /// deselects.
    /// </summary>
    private bool _showCircleMenu;
    private System.Action<int> _onSelectHandler;
    private System.Action<int> _onFocusHandler;
    private System.Action<int> _onBattleFinishHandler;
    private GameObject _city;
    private IVfx _vfx;

    public int BattleId { get; private set; }

    public override void Init()
    {
        base.Init();
        MerlinTrialCityItemData itemData = data as MerlinTrialCityItemData;
        _showCircleMenu = false;
        _circleMenuGO.SetActive(false);
        // BattleId is also the key into the trials main table for icon, group and city prefab.
        BattleId = itemData.battleId;
        _onSelectHandler = itemData.onSelectAction;
        _onFocusHandler = itemData.onFocusAction;
        _onBattleFinishHandler = itemData.onBattleFinishAction;

        MerlinTrialsMainInfo merlinMainInfo = ConfigManager.inst.DB_MerlinTrialsMain.Get(BattleId);
        BuilderFactory.Instance.HandyBuild(_monsterIcon, merlinMainInfo.IconPath, null, true, false, string.Empty);
        MerlinTrialsGroupInfo groupInfo = ConfigManager.inst.DB_MerlinTrialsGroup.Get(merlinMainInfo.trialId);
        _monsterTypeIcon.spriteName = groupInfo.TypeIconPath;

        Object obj = AssetManager.Instance.Load(merlinMainInfo.CityImagePath, null);
        UpdateCity(obj as GameObject);

        // The effect is created once and kept across later Init calls; Dispose deletes it and
        // clears the field so a new one is made next time.
        if (_vfx == null)
        {
            _vfx = VfxManager.Instance.Create(VFX_PATH);
            NGUITools.SetLayer(_vfx.gameObject, LayerMask.NameToLayer("NGUI"));
        }
        // Only defeated plays the effect; locked and can_attack stop it, and locked also shows the
        // lock.
        MerlinMonsterStatus status = MerlinTrialsHelper.inst.GetMonsterStatus(BattleId);
        switch (status)
        {
            case MerlinMonsterStatus.locked:
                _lockGo.SetActive(true);
                _monsterKilled.SetActive(false);
                _vfx.Stop();
                break;
            case MerlinMonsterStatus.defeated:
                _lockGo.SetActive(false);
                _monsterKilled.SetActive(true);
                _vfx.Play(transform);
                break;
            case MerlinMonsterStatus.can_attack:
                _lockGo.SetActive(false);
                _monsterKilled.SetActive(false);
                _vfx.Stop();
                break;
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        if (_vfx != null)
        {
            VfxManager.Instance.Delete(_vfx);
            _vfx = null;
        }
    }

    private void UpdateCity(GameObject cityPrefab)
    {
        // Detaches the previous city before destroying it, so a rebuild never leaves two city
        // models under the root.
        if (_city != null)
        {
            _city.transform.parent = null;
            GameObject.Destroy(_city);
            _city = null;
        }

        _city = GameObject.Instantiate(cityPrefab);
        NGUITools.SetLayer(_city, LayerMask.NameToLayer("NGUI"));

        _city.transform.parent = _cityRoot.transform;
        // Offsets the model 30 units up and scales it to 1.2 times its size inside the root.
        _city.transform.localPosition = new Vector3(0, 30, 0);
        _city.transform.localScale = Vector3.one * 1.2f;

        // Gives every sprite renderer under the root its own new material with the named shader.
        var renders = _cityRoot.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0, count = renders.Length; i < count; ++i)
        {
            renders[i].material = new Material(Shader.Find("Unlit/Transparent Colored"));
        }
    }

    public void OnCityClick()
    {
        // Sends -1 when the menu is already open and this item's battle id otherwise; the item
        // does not open its own menu here.
        if (_showCircleMenu)
        {
            OnSelect(-1);
        }
        else
        {
            OnSelect(BattleId);
        }
    }

    public void ShowCircleMenu(bool show)
    {
        _showCircleMenu = show;
        _circleMenuGO.SetActive(_showCircleMenu);
        if (_showCircleMenu)
        {
            _viewLabel.text = Utils.XLAT("id_details");
            _attackLabel.text = Utils.XLAT("id_challenge");
            PlayButtonAnimation();
            AudioManager.Instance.PlaySound("sfx_kingdom_map_click_city", false);
        }
    }

    private void PlayButtonAnimation()
    {
        CircleAnimation(0f);
        // iTween calls CircleAnimation on each update and OnComplete at the end by name, so these
        // strings must match the method names; the scale grows from 0 to 1 over 0.1 seconds.
        Hashtable syncArgs = iTween.Hash("from", 0f, "to", 1f, "time", 0.1f, "easetype", iTween.EaseType.easeInOutBack,
            "onupdate", "CircleAnimation", "oncomplete", "OnComplete"
        );
        iTween.ValueTo(base.gameObject, syncArgs);
    }

    private void CircleAnimation(float value)
    {
        _circleMenuGO.transform.localScale = new Vector3(1f, 1f, 1f) * value;
    }

    private void OnComplete()
    {
        // Sets the final scale to exactly 1.
        CircleAnimation(1f);
    }

    public void OnAttackClick()
    {
        // The open-day check runs before the status check, so on a closed day the player sees the
        // not-open toast even for a locked monster.
        if (!MerlinTrialsHelper.inst.IsOpenDay(BattleId))
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_trial_not_open"), null, 4f, false);
            return;
        }
        MerlinMonsterStatus status = MerlinTrialsHelper.inst.GetMonsterStatus(BattleId);
        if (status == MerlinMonsterStatus.locked)
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_trial_complete_previous_challenge"), null, 4f, false);
            return;
        }
        // Passes OnBattleFinished so the result is forwarded to the owner's battle-finish handler.
        UIManager.inst.OpenDlg("MerlinTrials/MerlinTrialsMarchAllocDlg", new MerlinTrialsMarchAllocDialog.Parameter() 
		{ 
			battleId = BattleId,
            onBattleFinishCallback = OnBattleFinished
		}, true, true, true);
    }

    public void OnViewClick()
    {
        UIManager.inst.OpenPopup("MerlinTrials/MonsterDetailPopup", new MerlinTrialsMonsterDetailPopup.Parameter() 
        { 
            battleId = BattleId,
            onFocus = OnFocus,
            onBattleFinished = OnBattleFinished
        });
    }

    /// <summary>
    /// These forwarders do nothing when the item data supplied no handler.
    /// </summary>
    private void OnFocus(int battleId)
    {
        if (_onFocusHandler != null)
        {
            _onFocusHandler.Invoke(battleId);
        }
    }

    private void OnSelect(int battleId)
    {
        if (_onSelectHandler != null)
        {
            _onSelectHandler.Invoke(battleId);
        }
    }

    private void OnBattleFinished(int battleId)
    {
        if (_onBattleFinishHandler != null)
        {
            _onBattleFinishHandler.Invoke(battleId);
        }
    }
}

public class MerlinTrialCityItemData : IComponentData
{
	public int battleId;
	public System.Action<int> onSelectAction;
	public System.Action<int> onFocusAction;
    public System.Action<int> onBattleFinishAction;
}
