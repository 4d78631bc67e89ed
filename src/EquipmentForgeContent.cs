/*
 * Lists the forge scrolls for one bag type as selectable rows, keeps one selected, and passes that
 * selection to the EquipmentForgeInfo panel. Init rebuilds every row and restores the earlier
 * selection by scroll internal id, or falls back to the first row. It then centers the scroll view
 * on the selection and labels the go-to button. Inventory change and removal events rerun Init
 * with the same list, so rows refresh while the selection is kept; Dispose detaches them.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class EquipmentForgeContent : MonoBehaviour
{
    public GameObject template;
    public UIGrid grid;
    public UIScrollView scrollView;
    public EquipmentForgeInfo info;
    public UILabel gotoBtnLabel;
    /// <summary>
    /// This is the internal id of the selected scroll; 0 means none. It survives rebuilds so the
    /// selection persists.
    /// </summary>
    public int currentSelectInfoID = 0;

    public EquipmentScrollComponent current;

    private List<EquipmentScrollComponent> contentList;
    private List<ConfigEquipmentScrollInfo> infos;
    private BagType _bagType;
    public void Init(BagType bagType, List<ConfigEquipmentScrollInfo> infos, bool clear = false, int targetSelectInfoID = 0)
    {
        _bagType = bagType;
        this.infos = infos;

        // A nonzero target replaces the remembered selection. clear=true below then resets it to
        // 0, so clear takes precedence.
        if (targetSelectInfoID != 0)
        {
             currentSelectInfoID = targetSelectInfoID;
        }
        current = null;
        if (clear)
        {
            currentSelectInfoID = 0;
        }

        ClearGrid();
        contentList = new List<EquipmentScrollComponent>();
        for (int i = 0; i < infos.Count; i++)
        {
            GameObject obj = NGUITools.AddChild(grid.gameObject, template);
            obj.SetActive(true);
            EquipmentScrollComponent comp = obj.GetComponent<EquipmentScrollComponent>();
            comp.OnSelectedHandler = OnSelectedHandler;
            contentList.Add(comp);
            comp.FeedData(new EquipmentScrollComponetData(infos[i], _bagType));

            if (comp.scrollInfo.internalId == currentSelectInfoID)
            {
                current = comp;
                current.Select = true;
            }
        }

        if (contentList.Count > 0)
        {
            // When no row matches, for example when the remembered scroll is no longer listed, the
            // first row is selected and its id recorded.
            if (current == null)
            {
                current = contentList[0];
                current.Select = true;
                currentSelectInfoID = current.scrollInfo.internalId;
            }
            info.Init(_bagType, current.scrollInfo.internalId);
        }
        else
        {
            // An empty list passes 0 to the info panel, the same value used for no scroll.
            info.Init(_bagType, 0);
        }

        grid.Reposition();
        scrollView.ResetPosition();
        if (current != null)
        {
            CenterOn(current.transform);
        }
        ConfigGotBtn();

        // Detaching before attaching keeps one handler each, since Init runs repeatedly, including
        // from OnInventoryChanged itself.
        DB.DBManager.inst.GetInventory(_bagType).onDataRemoved -= OnInventoryChanged;
        DB.DBManager.inst.GetInventory(_bagType).onDataRemoved += OnInventoryChanged;
        DB.DBManager.inst.GetInventory(_bagType).onDataChanged -= OnInventoryChanged;
        DB.DBManager.inst.GetInventory(_bagType).onDataChanged += OnInventoryChanged;
    }

    private void ConfigGotBtn ()
    {
        if (gotoBtnLabel == null || current == null)
        {
            return;
        }

        // The label reads enhance when the player already owns the equipment the selected scroll
        // makes, and forge otherwise.
        if (DB.DBManager.inst.GetInventory(_bagType).HasMyEquipment(current.scrollInfo.equipmenID))
        {
            gotoBtnLabel.text = Utils.XLAT("forge_uppercase_go_to_enhance_button");
        }
        else
        {
            gotoBtnLabel.text = Utils.XLAT("forge_uppercase_go_to_forge_button");
        }
    }

    private void OnInventoryChanged(long uid, long itemId)
    {
        Init(_bagType, infos, false, currentSelectInfoID);
    }

    public void Dispose()
    {
        DB.DBManager.inst.GetInventory(_bagType).onDataRemoved -= OnInventoryChanged;
        DB.DBManager.inst.GetInventory(_bagType).onDataChanged -= OnInventoryChanged;
        info.Dispose();
    }

    private void OnSelectedHandler(EquipmentScrollComponent selected)
    {
        // Clicking the row that is already selected does nothing, and so does any click while no
        // row is current.
        if (current != null && current.scrollInfo.internalId != selected.scrollInfo.internalId)
        {
            currentSelectInfoID = selected.scrollInfo.internalId;
            current.Select = false;
            current = selected;
            current.Select = true;
            info.Init(_bagType, current.scrollInfo.internalId);
            ConfigGotBtn();
        }
    }

    private void ClearGrid()
    {
        UIUtils.CleanGrid(grid);
    }

    /// <summary>
    /// The reference point is the midpoint of corners 1 and 2, which in NGUI's worldCorners order
    /// are top-left and top-right.
    /// </summary>
    public void CenterOn(Transform target)
    {
        if (scrollView != null && scrollView.panel != null)
        {
            Vector3[] corners = scrollView.panel.worldCorners;
            Vector3 panelBottom = (corners[1] + corners[2]) * 0.5f;
            CenterOn(target, panelBottom);
        }
    }

    private void CenterOn(Transform target, Vector3 panelBottom)
    {
        if (target != null && scrollView != null && scrollView.panel != null && scrollView.currentMomentum == Vector3.zero)
        {
            Transform t = scrollView.panel.cachedTransform;
            Vector3 targetPos = t.InverseTransformPoint(target.position);
            Vector3 panelBottomPos = t.InverseTransformPoint(panelBottom);
            // diff is the target's offset from the reference point in panel-local space; axes the
            // view cannot scroll are zeroed.
            Vector3 diff = targetPos - panelBottomPos;

            if (!scrollView.canMoveHorizontally)
            {
                diff.x = 0f;
            }

            if (!scrollView.canMoveVertically)
            {
                diff.y = 0f;
            }

            diff.z = 0f;
            // The extra half cell makes the row settle half a cell below the reference point. For
            // example, with cellHeight 100, the panel moves 50 units further.
            diff.y += grid.cellHeight / 2;
            // The panel moves by -diff while clipOffset moves by +diff, so the content shifts but
            // the clip window stays in place. RestrictWithinBounds(true) then pulls the view back
            // inside the content bounds at once.
            t.localPosition = t.localPosition - diff;
            Vector4 clipOffset = scrollView.panel.clipOffset;
            clipOffset.x += diff.x;
            clipOffset.y += diff.y;
            scrollView.panel.clipOffset = clipOffset;
            scrollView.RestrictWithinBounds(true);
        }
    }
}
