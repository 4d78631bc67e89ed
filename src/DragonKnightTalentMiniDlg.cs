/*
 * Runs the horizontal strip of active dragon knight skill slots. Init clones one slot per
 * configured slot count, wires each clone's click to OnSlotClick, and hides the strip. Show fills
 * the slots with skills in a fixed order: owned ones first, then the rest. Clicking a slot opens
 * the shared detail panel for that skill. Reset connects the references from fixed child paths and
 * also resets the template slot and the detail panel.
 */
using UnityEngine;
using UI;
using System.Collections.Generic;
using Hashtable = System.Collections.Hashtable;

/// <summary>
/// 技能界面
/// 
/// </summary>
public class DragonKnightTalentMiniDlg : MonoBehaviour
{
    [System.Serializable]
    protected class Panel
    {
        ///ViewPort的引用
        public UIViewport viewPort;
        ///技能格的原型
        public DragonKnightTalentMiniSlot miniSlotOrg;
        ///新增的技能格的生成宽度
        public UIWidget slotWidget;
        ///技能槽的滑动框的引用
        public UIScrollView scrollView;

        ///技能详情界面的提示窗
        public DragonKnightTalentMiniDetailDlg detailDlg;
        ///存储所有技能滑动框的列表
        public List<DragonKnightTalentMiniSlot> slots = new List<DragonKnightTalentMiniSlot>();
    }

    /// <summary>
    /// 面板
    /// </summary>
    [SerializeField]
    private Panel panel;


    /// <summary>
    /// 用于游戏开始时初始化的函数
    /// </summary>
    public void Init()
    {
        // Clears the list before adding, but any clones from an earlier Init stay as children of
        // the scroll view.
        int count = ConfigManager.inst.DB_DragonKnightTalentActive.slotCount;
        panel.slots.Clear();
        for (int i = 0; i < count; i++)
        {
            GameObject _o = NGUITools.AddChild(panel.scrollView.gameObject, panel.miniSlotOrg.gameObject);
            // Clones are named slot_100, slot_101 and so on.
            _o.name = string.Format("slot_{0}", 100 + i);
            // Slots sit side by side with a 10-unit gap. With a width of 80, they are placed at x
            // = 0, 90 and 180.
            _o.transform.localPosition =
                    new Vector3((panel.slotWidget.width + 10) * i, 0, 0);

            _o.SetActive(true);
            DragonKnightTalentMiniSlot _slot = _o.GetComponent<DragonKnightTalentMiniSlot>();
            _slot.onSkillClick = OnSlotClick;
            panel.slots.Add(_slot);
        }
        panel.scrollView.ResetPosition();
        Hide();
    }
    /// <summary>
    /// 显示
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        panel.scrollView.ResetPosition();
        panel.detailDlg.Close();

        // Uses the UI manager's 2D camera only if no camera was assigned.
        if (panel.viewPort.sourceCamera == null)
        {
            panel.viewPort.sourceCamera = UIManager.inst.ui2DCamera;
        }

      

        // skillIndex is shared by both passes, so owned skills fill the first slots and unowned
        // ones follow. Example with 3 slots where only skill 2 is owned: the order is 2, 1, 3.
        // Config slot indexes start at 1, and panel.slots must already hold slotCount entries from
        // Init.
        int skillIndex = 0;
        for (int i = 0; i < ConfigManager.inst.DB_DragonKnightTalentActive.slotCount; i++)
        {
            DragonKnightTalentActiveInfo skillInfo =
                ConfigManager.inst.DB_DragonKnightTalentActive.GetSkillBySlotIndex(i + 1);

            DB.DragonKnightTalentData dragonKnightTalentData =
                DB.DBManager.inst.DB_DragonKnightTalent.Get(skillInfo.talentId);
            if (dragonKnightTalentData != null)
            {
                panel.slots[skillIndex++].Setup(skillInfo.internalId);
            }
        }
        for (int i = 0; i < ConfigManager.inst.DB_DragonKnightTalentActive.slotCount; i++)
        {
            DragonKnightTalentActiveInfo skillInfo =
                ConfigManager.inst.DB_DragonKnightTalentActive.GetSkillBySlotIndex(i + 1);

            DB.DragonKnightTalentData dragonKnightTalentData =
                DB.DBManager.inst.DB_DragonKnightTalent.Get(skillInfo.talentId);
            if (dragonKnightTalentData == null)
            {
                panel.slots[skillIndex++].Setup(skillInfo.internalId);
            }
        }
    }
    /// <summary>
    /// 隐藏
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);

    }

    /// <summary>
    /// 点击技能格时
    /// </summary>
    /// <param name="skillInternalId">技能格内部索引</param>
    public void OnSlotClick(int skillInternalId)
    {
        // Passes the skill's internal id on to the detail panel.
        panel.detailDlg.Open(skillInternalId);
    }

    /// <summary>
    /// 首次引用
    /// </summary>
    public void Reset()
    {

        GameObject initSkillSlot = transform.Find("BottomList/SkillSlotOrg").gameObject;
        panel.miniSlotOrg = initSkillSlot.GetComponent<DragonKnightTalentMiniSlot>();
        panel.slotWidget = initSkillSlot.GetComponent<UIWidget>();
        // The template is reset and then deactivated so that only its clones appear in the strip.
        panel.miniSlotOrg.Reset();
        panel.miniSlotOrg.gameObject.SetActive(false);

        GameObject gameObj = transform.Find("BottomList/svCamera").gameObject;
        panel.viewPort = gameObj.GetComponent<UIViewport>();

        gameObj = transform.Find("BottomList/Slots").gameObject;
        panel.scrollView = gameObj.GetComponent<UIScrollView>();
        gameObj = transform.Find("SkillDetail").gameObject;
        panel.detailDlg = gameObj.GetComponent<DragonKnightTalentMiniDetailDlg>();
        panel.detailDlg.Reset();

    }
}
