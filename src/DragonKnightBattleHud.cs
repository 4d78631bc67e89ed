/*
 * Drives the dungeon battle HUD. It mirrors the knight's spirit and the dungeon's assigned skills
 * from DB change events, turns the player's slot toggles into skill choices for BattleManager, and
 * keeps a pivot in its own scene lined up with the room's ground as the room camera sees it.
 * OnEnable subscribes to knight and dungeon data changes, and Start fills the skill bar and spirit
 * label once. Each slot's OnChanged callback sets m_Changed, so the next Update resends the skill
 * choice. Other battle code calls the public show/hide, cooldown and kill stack methods to drive
 * buttons and slots.
 */
using UnityEngine;
using DB;
using System;

public class DragonKnightBattleHud : MonoBehaviour
{
    /// <summary>
    /// Number of TalentSlots entries that every loop here walks, so the array must hold at least
    /// this many slots.
    /// </summary>
    private const int ASSIGNED_SKILL_COUNT = 3;

    public Camera SceneCamera;
    public Transform ScenePivot;
    public DragonKnightTalentSkillSlot[] TalentSlots;

    public UIGrid KillStackGrid;
    public GameObject KillStackItemPrefab;

    public UIGrid OppKillStackGrid;
    public GameObject OppKillStackItemPrefab;

    public MyPlayerHUD MyHUD;
    public UILabel SpiritValue;

    public Animation SpiritAnimation;

    public UIGrid ButtonGrid;
    public UIButton BagButton;
    public UIButton ItemButotn;
    public DragonKnightSpeedUpButton SpeedButton;
    public UIButton SettingButton;
    public UIButton QuickBattleButton;

    /// <summary>
    /// Starts true so the first Update sends a skill choice before any slot has changed; that
    /// choice is 0 when nothing is toggled.
    /// </summary>
    private bool m_Changed = true;

    void Start()
    {
        InitiSkillBar();
        OnKnightChanged(PlayerData.inst.dragonKnightData);
    }

    void OnEnable()
    {
        DBManager.inst.DB_DragonKnight.onDataChanged += OnKnightChanged;
        DBManager.inst.DB_DragonKnightDungeon.onDataChanged += OnDungeonChanged;
    }

    void OnDisable()
    {
        // Handlers are removed only when the engine is available, ready and not shutting down;
        // otherwise they stay attached.
        if (GameEngine.IsAvailable && GameEngine.IsReady() && !GameEngine.IsShuttingDown)
        {
            DBManager.inst.DB_DragonKnight.onDataChanged -= OnKnightChanged;
            DBManager.inst.DB_DragonKnightDungeon.onDataChanged -= OnDungeonChanged;
        }
    }

    public void OnSkip()
    {
        BattleManager.Instance.AutoAttack();
    }

    public void ShowButtons()
    {
        ButtonGrid.gameObject.SetActive(true);
    }

    public void HideButtons()
    {
        ButtonGrid.gameObject.SetActive(false);
    }

    private void OnKnightChanged(DragonKnightData dragonKnightData)
    {
        // Change events can carry other users' knight data, so only the local player's record
        // updates the label.
        if (dragonKnightData != null && dragonKnightData.UserId == PlayerData.inst.uid)
        {
            DragonKnightLevelInfo knightLevelData = ConfigManager.inst.DB_DragonKnightLevel.GetByLevel(dragonKnightData.Level);
            string propertyId = "prop_dragon_knight_dungeon_stamina_base_value";
            int basevalue = knightLevelData.dungeonStamina;
            // The shown maximum is the level's base dungeon stamina after the stamina calc is
            // applied, so the label reads current spirit over that value, for example 30/50.
            int valueToShow = dragonKnightData.GetFinalData(propertyId, basevalue, "calc_dragon_knight_dungeon_stamina");
            SpiritValue.text = string.Format("{0}/{1}", dragonKnightData.Spirit.ToString(), valueToShow.ToString());
        }
    }

    private void OnDungeonChanged(DragonKnightDungeonData dungeonData)
    {
        if (dungeonData != null && dungeonData.UserId == PlayerData.inst.uid)
        {
            InitiSkillBar();
            MyHUD.Reset();
            // dungeon properties changed need to reset the blood and mana for the player;
            RoundPlayer player = BattleManager.Instance.GetMyPlayer();
            // With no local player yet, only the skill bar and MyHUD are refreshed.
            if (player != null)
            {
                player.SetCurrentValue(DragonKnightAttibute.Type.Health, AttributeCalcHelper.Instance.GetCurrentAttibuteValueInDungen(DragonKnightAttibute.Type.Health));
                player.SetCurrentValue(DragonKnightAttibute.Type.MP, AttributeCalcHelper.Instance.GetCurrentAttibuteValueInDungen(DragonKnightAttibute.Type.MP));
            }
        }
    }

    public void ShowBagAndItems()
    {
        BagButton.gameObject.SetActive(true);
        ItemButotn.gameObject.SetActive(true);
    }

    public void HideBagAndItems()
    {
        BagButton.gameObject.SetActive(false);
        ItemButotn.gameObject.SetActive(false);
    }

    public void ShowSpeedAndQuickBattle()
    {
        VIP_Level_Info vip_level_info = PlayerData.inst.hostPlayer.VIPLevelInfo;
        bool isVipActive = PlayerData.inst.hostPlayer.VIPActive;
        // The speed button needs an active VIP with either speed-up privilege, and quick battle
        // needs an active VIP with the skip privilege.
        SpeedButton.gameObject.SetActive(isVipActive && (vip_level_info.ContainsPrivilege("dk_dungeon_speedup_2") || vip_level_info.ContainsPrivilege("dk_dungeon_speedup_4")));
        QuickBattleButton.gameObject.SetActive(isVipActive && vip_level_info.ContainsPrivilege("dk_dungeon_skip"));
        // Re-lays out the grid after the visibility change.
        ButtonGrid.Reposition();
    }

    public void HideSpeedAndQuickBattle()
    {
        SpeedButton.gameObject.SetActive(false);
        QuickBattleButton.gameObject.SetActive(false);
        ButtonGrid.Reposition();
    }

    private void OnTalentSkillChanged()
    {
        // Only sets a flag, and Update reads the toggles on the next frame, so several toggle
        // changes in one frame lead to a single pass.
        m_Changed = true;
    }

    public void DecreaseCDTime()
    {
        // Gives one cooldown tick to each of the three slots per call. A slot already at 0 goes
        // negative, which IsNotCooling still treats as ready.
        for (int i = 0; i < DragonKnightBattleHud.ASSIGNED_SKILL_COUNT; i++)
        {
            TalentSlots[i].DecreaseCDTime();
        }
    }

    void Update()
    {
        if (m_Changed)
        {
            m_Changed = false;
            bool hasUserSkill = false;
            for (int i = 0; i < DragonKnightBattleHud.ASSIGNED_SKILL_COUNT; i++)
            {
                // A slot counts as chosen when it holds a talent, its toggle is on and its
                // cooldown is over. A chosen slot blinks, its talent id goes to BattleManager and
                // a click sound plays; every other slot stops blinking.
                if (TalentSlots[i].IsActive && TalentSlots[i].IsNotCooling)
                {
                    TalentSlots[i].Blink();
                    BattleManager.Instance.UserSkill(TalentSlots[i].TalentInfo.internalId);
                    AudioManager.Instance.PlaySound("sfx_ui_click");
                    hasUserSkill = true;
                }
                else
                {
                    TalentSlots[i].Unblink();
                }
            }

            // With no slot chosen, 0 is sent to BattleManager.
            if (!hasUserSkill)
            {
                BattleManager.Instance.UserSkill(0);
            }
        }

        // Runs every frame, not only when skills change, so the pivot follows the room camera and
        // ground.
        AlignScene();
    }

    private void AlignScene()
    {
        // Waits until the system reports ready, because the room camera and ground come from its
        // controller.
        if(!DragonKnightSystem.Instance.IsReady)
        {
            return;
        }

        Camera roomCamera = DragonKnightSystem.Instance.Controller.RoomHud.RoomCamera;
        Transform anchor = DragonKnightSystem.Instance.Controller.RoomHud.RoomGroundTransform;
        // Unity's object truth test also skips cameras or transforms that have been destroyed.
        if (roomCamera && anchor && SceneCamera && ScenePivot)
        {
            // The ground position is carried from the room camera's screen into SceneCamera's
            // world, so worldPoint overlaps the room ground on screen.
            Vector3 localPoint = anchor.position;
            Vector3 screenPoint = roomCamera.WorldToScreenPoint(localPoint);
            Vector3 worldPoint = SceneCamera.ScreenToWorldPoint(screenPoint);

            // A second point, one unit along the anchor's local up, is mapped the same way. The
            // difference between the two points is the ground's up direction as it appears on
            // screen.
            Vector3 localOrigin = anchor.TransformPoint(Vector3.up);
            Vector3 screenOrigin = roomCamera.WorldToScreenPoint(localOrigin);
            Vector3 worldOrigin = SceneCamera.ScreenToWorldPoint(screenOrigin);

            Vector3 front = worldOrigin - worldPoint;
            // Dropping z keeps the direction in the screen plane. For example, if the anchor's up
            // projects straight up, front becomes (0, 1, 0).
            front.z = 0f;
            front.Normalize();

            Vector3 oldForward = ScenePivot.forward;
            // Cross(up, forward) gives a right vector perpendicular to both the new up and the old
            // forward.
            Vector3 oldRight = Vector3.Cross(front, oldForward);

            ScenePivot.up = front;
            ScenePivot.forward = oldForward;
            ScenePivot.right = oldRight;

            // Places the pivot on the z = 0 plane at the ground's mapped position.
            worldPoint.z = 0f;
            ScenePivot.position = worldPoint;
        }
    }

    private void InitiSkillBar()
    {
        // Slots whose index is below the allowed count unlock. For example, a count of 2 unlocks
        // slots 0 and 1 and leaves slot 2 locked.
        int activeSkillCount = DragonKnightUtils.GetActiveSkillSlotCount();
        for (int i = 0; i < DragonKnightBattleHud.ASSIGNED_SKILL_COUNT; i++)
        {
            // The callback is assigned rather than added, so repeated calls don't stack handlers.
            TalentSlots[i].OnChanged = OnTalentSkillChanged;
            TalentSlots[i].Unlock(i < activeSkillCount);
        }

        DragonKnightDungeonData dungeonData = DBManager.inst.DB_DragonKnightDungeon.Get(PlayerData.inst.uid);
        // Without dungeon data the lock state is still applied, but the slot contents stay as they
        // were.
        if(dungeonData == null)
        {
            return;
        }

        DragonKnightAssignedSkill assignedSkill = dungeonData.AssignedSkill;
        for (int i = 0; i < DragonKnightBattleHud.ASSIGNED_SKILL_COUNT; i++)
        {
            // Assigned skill positions are 1-based, so slot 0 shows position 1.
            int talentSkillId = assignedSkill.GetTalentSkill(i + 1);
            TalentSlots[i].SetData(talentSkillId);
        }
    }

    public void PlayerNoSpiritVFX()
    {
        SpiritValue.color = Color.red;
        SpiritAnimation.Play();

        // SpiritValue must carry an AnimationEventReceiver. Its end handler is assigned rather
        // than added, so repeated calls don't stack; the handler turns the label white again.
        AnimationEventReceiver eventReceiver = SpiritValue.GetComponent<AnimationEventReceiver>();
        eventReceiver.onAnimationEnd = OnAnimationEnd;
    }

    private void OnAnimationEnd()
    {
        SpiritValue.color = Color.white;
    }

    public void EnableSkillBar()
    {
        int activeSkillCount = DragonKnightUtils.GetActiveSkillSlotCount();
        for (int i = 0; i < DragonKnightBattleHud.ASSIGNED_SKILL_COUNT; i++)
        {
            TalentSlots[i].SetEnable(true);
        }
    }

    public void DisableSkillBar()
    {
        int activeSkillCount = DragonKnightUtils.GetActiveSkillSlotCount();
        for (int i = 0; i < DragonKnightBattleHud.ASSIGNED_SKILL_COUNT; i++)
        {
            TalentSlots[i].SetEnable(false);
        }
    }

    public void AddKillStackItem(int talentSkillId, Action callback)
    {
        GameObject newObj = GameObject.Instantiate(KillStackItemPrefab) as GameObject;
        newObj.SetActive(true);

        // Setting the parent keeps world placement, so the local position, rotation and scale are
        // reset to put the item at the grid's origin at unit scale.
        newObj.transform.parent = KillStackGrid.transform;
        newObj.transform.localPosition = Vector3.zero;
        newObj.transform.localRotation = Quaternion.identity;
        newObj.transform.localScale = Vector3.one;

        KillStackItem stackItem = newObj.GetComponent<KillStackItem>();
        stackItem.SetData(talentSkillId);
        // The caller's callback is handed to the item as its OnDestroy delegate.
        stackItem.OnDestroy = callback;
    }

    public void AddOppKillStackItem(int talentSkillId, Action callback)
    {
        GameObject newObj = GameObject.Instantiate(OppKillStackItemPrefab) as GameObject;
        newObj.SetActive(true);

        newObj.transform.parent = OppKillStackGrid.transform;
        newObj.transform.localPosition = Vector3.zero;
        newObj.transform.localRotation = Quaternion.identity;
        newObj.transform.localScale = Vector3.one;

        KillStackItem stackItem = newObj.GetComponent<KillStackItem>();
        stackItem.SetData(talentSkillId);
        stackItem.OnDestroy = callback;
    }

    public void TriggerCoolDownTimer(int talentSkillId)
    {
        // Starts the cooldown on the slot that holds this talent; an id that no slot holds is
        // ignored.
        DragonKnightTalentSkillSlot skillSlot = FindSkillSlot(talentSkillId);
        if(skillSlot != null)
        {
            skillSlot.Trigger();
        }
    }

    public void OnInventoryBtnClick()
    {
        UIManager.inst.OpenPopup("DragonKnight/DragonKnightDungeonInventoryPopup", null);
    }

    public void OnTemporaryItemClicked()
    {
        UIManager.inst.OpenPopup("DungeonTemporaryItemsPopup", null);
    }

    private DragonKnightTalentSkillSlot FindSkillSlot(int talentSkillId)
    {
        for(int i = 0; i < DragonKnightBattleHud.ASSIGNED_SKILL_COUNT; i++)
        {
            // Returns the first of the three slots whose talent internalId matches, skipping null
            // or empty slots.
            if(TalentSlots[i] != null && TalentSlots[i].TalentInfo != null && TalentSlots[i].TalentInfo.internalId == talentSkillId)
            {
                return TalentSlots[i];
            }
        }

        return null;
    }

    public void OnQuitBattle()
    {
        UIManager.inst.OpenPopup("DragonKnight/DragonKnightDungeonSettingPopup", null);
    }

    private void OnTap(TapGesture gesture)
    {
        Ray ray = SceneCamera.ScreenPointToRay(gesture.Position);
        RaycastHit hit;
        // The ray only hits colliders on the DragonBattle layer. The hit object's
        // GuardEventReceiver links to its player, and only a living player becomes the new target.
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, (1 << LayerMask.NameToLayer("DragonBattle"))))
        {
            GuardEventReceiver receiver = hit.collider.gameObject.GetComponentInChildren<GuardEventReceiver>();
            if (receiver.Player.IsAlive)
            {
                BattleManager.Instance.ChangeTarget(receiver.Player.PlayerId);
            }
        }
    }
}
