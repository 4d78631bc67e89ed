/*
 * One skill slot of the battle HUD, showing a talent icon, a lock, a highlight, a selection
 * toggle, a cooldown count and a cooldown mask. The HUD fills it with SetData, Unlock and
 * SetEnable, starts its cooldown with Trigger and counts down with DecreaseCDTime. Toggle changes
 * reach the HUD through OnValueChanged and OnChanged. Each frame, Update allows the toggle only
 * while the slot is unlocked, off cooldown and the player has the mana, and plays a cooldown VFX
 * when the slot becomes usable.
 */
using UnityEngine;

public class DragonKnightTalentSkillSlot : MonoBehaviour
{
    private const string VFX_PATH = "Prefab/DragonKnight/Objects/VFX/fx_cool_down";

    public UITexture m_ItemIcon;
    public UISprite m_Lock;
    public UISprite m_Highlight;
    public UIToggle m_Toggle;
    public UILabel m_CoolDown;
    public SpriteRenderer m_Mask;

    public System.Action OnChanged;

    private DragonKnightTalentInfo m_TalentInfo;
    /// <summary>
    /// Remaining cooldown ticks; 0 or less means ready.
    /// </summary>
    private int m_CDTime = 0;
    private bool m_Unlock = false;
    private bool m_Active = false;
    private TweenAlpha m_TweenAlpha;
    /// <summary>
    /// Usability on the previous frame, used to catch the moment the slot becomes usable.
    /// </summary>
    private bool m_LastCanUse = true;
    private bool m_Enable = true;
    
    void Start()
    {
        // Reapplies a lock state set before Start, then clears the selection and highlight.
        Unlock(m_Unlock);
        m_Toggle.Set(false);
        this.RemoveTweenAlpha();
    }

    public DragonKnightTalentInfo TalentInfo
    { 
        get
        {
            return this.m_TalentInfo;
        }
    }

    public void SetEnable(bool enable)
    {
        m_Enable = enable;
    }

    public void SetData(int talentSkillId)
    {
        this.m_TalentInfo = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(talentSkillId);
        if(m_TalentInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(this.m_ItemIcon, m_TalentInfo.imagePath, null);
        }
        else
        {
            BuilderFactory.Instance.Release(this.m_ItemIcon);
        }

        // An empty slot's toggle is disabled. Cooldown, mask, text and usability memory are
        // cleared so a new talent starts ready without firing the VFX.
        this.m_Toggle.enabled = !this.IsEmpty;
        this.m_Mask.material.SetFloat("_Percentage", 0.0F);
        m_CDTime = 0;
        m_CoolDown.text = string.Empty;
        m_LastCanUse = true;
    }

    public void Blink()
    {
        // Highlight alpha ping-pongs between 0 and 1 over 0.5 seconds until Unblink or Trigger
        // removes the tween.
        this.m_TweenAlpha = UITweener.Begin<TweenAlpha>(this.m_Highlight.gameObject, 0.5f);
        this.m_TweenAlpha.from = 0f;
        this.m_TweenAlpha.to = 1f;
        this.m_TweenAlpha.duration = 0.5f;
        this.m_TweenAlpha.style = UITweener.Style.PingPong;
    }

    public void Unblink()
    {
        this.RemoveTweenAlpha();
    }

    public bool IsEmpty
    {
        get
        {
            return this.m_TalentInfo == null;
        }
    }

    public bool IsActive
    {
        get
        {
            return !this.IsEmpty && this.m_Toggle.value;
        }
    }

    public void Unlock(bool unlock)
    {
        this.m_Unlock = unlock;
        // An empty slot's toggle stays disabled even when unlocked, and Update narrows the toggle
        // further by cooldown and mana.
        this.m_Toggle.enabled = !this.IsEmpty && unlock;
        this.m_Lock.gameObject.SetActive(!unlock);
    }

    public void Trigger()
    {
        // Requires a talent. Sets the full cooldown and drops the selection and highlight.
        this.m_CDTime = this.m_TalentInfo.cdTime;
        this.m_Toggle.Set(false);
        this.RemoveTweenAlpha();
    }

    public bool IsNotCooling
    {
        get
        {
            bool isCDTimeExpired = this.m_CDTime <= 0;
            // A talent with cdTime 0 never counts as cooling. This reads m_TalentInfo, so callers
            // must rule out an empty slot first, as the HUD does through IsActive.
            bool useCDTime = m_TalentInfo.cdTime == 0;
            return isCDTimeExpired || useCDTime;
        }
    }

    public void OnValueChanged()
    {
        if (this.OnChanged != null)
        {
            this.OnChanged();
        }
    }

    public void OnClick()
    {
        Room room = DragonKnightSystem.Instance.RoomManager.CurrentRoom;
        // With no current room the popup always opens. Inside a room it opens only when the room
        // holds no boss, monsters or player and the slot has a talent.
        if (room == null || (!room.ContainsBoss() && !room.ContainsMonsters() && !room.ContainsPlayer() && m_TalentInfo != null))
        {
            DragonKnightTalentSkillDetailPopup.Parameter param = new DragonKnightTalentSkillDetailPopup.Parameter();
            param.talentInfo = m_TalentInfo;
            UIManager.inst.OpenPopup("DragonKnight/DragonKnightTalentSkillDetailPopup", param);
        }
    }

    public void DecreaseCDTime()
    {
        this.m_CDTime--;
    }

    void Update()
    {
        // A disabled slot is forced off every frame, so after SetEnable(false) the player can't
        // select it until it is enabled again.
        if (!m_Enable)
        {
            this.m_Toggle.enabled = false;
            this.m_Toggle.Set(false);
            this.RemoveTweenAlpha();
            return;
        }
        
        RoundPlayer player = BattleManager.Instance.GetMyPlayer();
        if(player == null)
        {
            return;
        }

        if(m_TalentInfo == null)
        {
            return;
        }

        bool isCDTimeExpired = this.m_CDTime <= 0;
        bool useCDTime = m_TalentInfo.cdTime == 0;
        bool isEnoughMana = player.Mana >= m_TalentInfo.manaCost;
        bool canUse = isCDTimeExpired && isEnoughMana;

        this.m_Toggle.enabled = canUse && this.m_Unlock;
        // The cooldown label is hidden while mana falls short, and it shows the remaining count
        // only while the slot is cooling.
        this.m_CoolDown.gameObject.SetActive(isEnoughMana);
        this.m_CoolDown.text = isCDTimeExpired || useCDTime ? string.Empty : m_CDTime.ToString();

        // Mask fill is the remaining share of the cooldown; for example, 3 ticks left of 4 gives
        // 0.75. Talents without a cooldown hide the mask.
        float delta = (float)m_CDTime / m_TalentInfo.cdTime;
        this.m_Mask.gameObject.SetActive(!useCDTime);
        this.m_Mask.material.SetFloat("_Percentage", Mathf.Clamp01(delta));

        // The VFX plays only on a change from unusable to usable while the toggle is enabled.
        if (!m_LastCanUse && canUse && m_Toggle.enabled)
        {
            VfxManager.Instance.CreateAndPlay(VFX_PATH, m_ItemIcon.transform);
        }

        m_LastCanUse = canUse;
    }

    private void RemoveTweenAlpha()
    {
        if (this.m_TweenAlpha)
        {
            // Destroys the tween component and zeroes the highlight alpha; nothing happens when no
            // tween exists.
            UnityEngine.Object.Destroy(this.m_TweenAlpha);
            this.m_TweenAlpha = null;
            this.m_Highlight.alpha = 0f;
        }
    }
}
