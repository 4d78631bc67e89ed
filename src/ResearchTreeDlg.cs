/*
 * Lays out one research tree as a grid: each tech of the tree becomes a slot at (Tier times
 * ColGap, Row times RowGap). Each slot is then linked to the slots of its prerequisites with
 * unit-length line segments, and circles mark junctions where segments meet. Every show and every
 * research-data change clears the grid and rebuilds it. Segments and circles are de-duplicated by
 * position keys, and when two paths share a segment, the greyed state wins. After the rebuild, the
 * scroll view moves to the slot of the tech being researched, if there is one in this tree.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;
public class ResearchTreeDlg : UI.Dialog {

    /// <summary>
    /// Passed to OnOpen, which casts to this type, so opening with any other parameter type fails
    /// there.
    /// </summary>
    public class Parameter : DialogParameter
    {
        public int tree;
        public bool keepLastPositon;
    }

    const string Prefix_Line = "line_";
    const string Prefix_Slot = "slot_";
    const string Prefix_Circle = "circle_";

    /// <summary>
    /// Lines are drawn just below circles.
    /// </summary>
    const int Depth_Line = 14;
    const int Depth_Circle = 15;
    public UIScrollView scrollView;
    public Transform GridParent;
    public UIWidget DragArea;

    public GameObject LinePrefab;
    public GameObject CirclePrefab;
    public GameObject ResearchTreeSlot;

    public int RowGap = 200;
    public int ColGap = 200;


    public UILabel Title;

    private int tree;
    Dictionary<int, Tech> Techs;

    /// <summary>
    /// Slots keyed "slot_row_tier", in cell units.
    /// </summary>
    private Dictionary<string, TechSlot> slots = new Dictionary<string, TechSlot>();
    /// <summary>
    /// Line segments keyed by the pixel position of their midpoint, so two paths that cross the
    /// same cell edge share one segment.
    /// </summary>
    private Dictionary<string, SlotLine> lines = new Dictionary<string, SlotLine>();
    /// <summary>
    /// Circles keyed "circle_row_col", in cell units.
    /// </summary>
    private Dictionary<string, SlotCircle> circles = new Dictionary<string, SlotCircle>();

    private Vector3 scrollViewPosition;
    private bool keepLastPositon = false;

    public override void OnOpen(UIParameter param = null)
    {
        base.OnOpen(param);
        Parameter research_param = param as Parameter;
        gameObject.SetActive(true);

        // tree counts from 1, since UpdateTechs indexes the title key prefixes with tree-1.
        this.tree = research_param.tree;
        this.keepLastPositon = research_param.keepLastPositon;

        Techs = ResearchManager.inst.TechsOfTree(this.tree);

    }
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Subscribed only while shown and removed in OnHide, so a hidden dialog does not rebuild
        // itself.
        DBManager.inst.DB_Research.onDataChanged += OnDataChange;
        UpdateTechs();
    }


    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        DBManager.inst.DB_Research.onDataChanged -= OnDataChange;
    }



    public void OnCloseBtnClicked()
    {
        UIManager.inst.CloseDlg();
    }

    public void OnBackBrnPressed()
    {
        keepLastPositon = false;
        UIManager.inst.BackToPreDlg();
    }

    /// <summary>
    /// Holds the slot of the tech currently in progress, set by AddSlot during a rebuild.
    /// </summary>
    private GameObject researchingSlot = null;
    [ContextMenu("Update Tree")]
    public void UpdateTechs()
    {
        this.ClearGrid();
        Title.text = I2.Loc.ScriptLocalization.Get(ResearchConst.RESEARCH_TREE_KEY_PREFIXS[tree - 1] + "name", true);
        // Reset here and grown by AddSlot so the drag area ends one column past the rightmost
        // slot.
        DragArea.width = 0;
        foreach (var tech in this.Techs)
        {
            this.AddSlot(tech.Value);
        }
        // All slots must exist before any lines are drawn, because ConfigSlotRequire looks up both
        // ends by slot name.
        foreach (var kvp in slots)
        {
            ConfigSlotRequire(kvp.Value.CurrentTechLevel);
        }

        if (researchingSlot != null)
        {
            scrollView.ResetPosition();
            // Shifts the content left by the slot's x minus 1200: a slot at x 2000 moves 800 left.
            // RestrictWithinBounds then pulls the view back inside the scroll bounds.
            scrollView.MoveRelative(Vector3.left * (researchingSlot.transform.localPosition.x - 1200));
            scrollView.RestrictWithinBounds(false);
        }
    }

    public void OnTechButtonPressed(TechLevel techLevel)
    {
        // Completed levels open the read-only info popup; anything else opens the detail dialog by
        // internal ID.
        if (techLevel.IsCompleted)
        {
            ResearchDetailInfoPopup.UIParam param = new ResearchDetailInfoPopup.UIParam();
            param.techLevel = techLevel;
            UIManager.inst.OpenPopup("ResearchDetailInfoPopup", param);
        }
        else
        {
            ResearchDetailDlg.Parameter param = new ResearchDetailDlg.Parameter();
            param.techLevelInternalID = techLevel.InternalID;
            UIManager.inst.OpenDlg("Research/ResearchDetailDlg", param);
        }
    }

    private void OnDataChange(long itemID)
    {
        // Cleared so the rebuild sets it again only if a slot still matches the current research.
        researchingSlot = null;
        this.Techs = ResearchManager.inst.TechsOfTree(this.tree);
        this.UpdateTechs();

    }


    private void AddSlot(Tech tech)
    {
        int row = tech.Row;
        int col = tech.Tier;

        // With the default gaps of 200, a tech at row 2, tier 3 becomes "slot_2_3" at (600, 400);
        // a second tech in the same cell is skipped.
        string name = Prefix_Slot + row + "_" + col;
        if (!this.slots.ContainsKey(name))
        {
            var newSlot = UnityEngine.Object.Instantiate(this.ResearchTreeSlot);
            newSlot.SetActive(true);
            newSlot.transform.parent = this.GridParent;
            newSlot.transform.localPosition = new Vector3(col * ColGap, row * RowGap, 0);
            newSlot.transform.localScale = Vector3.one;
            newSlot.name = name;

            TechSlot comp = newSlot.GetComponent<TechSlot>();
            comp.techID = tech.ID;
            comp.tech = tech;
            comp.UpdateUI();
            newSlot.GetComponent<UIDragScrollView>().scrollView = this.scrollView;
            this.slots.Add(newSlot.name, comp);
            if (newSlot.transform.localPosition.x > DragArea.width)
            {
                DragArea.width = (int)(newSlot.transform.localPosition.x + ColGap);
            }
            var curTech = ResearchManager.inst.CurrentResearch;
            // Records this slot for scrolling when its tech is the one in progress.
            if (curTech != null && curTech.Tech.ID == tech.ID)
            {
                researchingSlot = newSlot;
            }

        }

    }

    private void ConfigSlotRequire(TechLevel techLevel)
    {
        // Prerequisites are read from the tech's first level, whichever level the slot currently
        // shows.
        var requires = FindRequireTechLevels(ResearchManager.inst.FirstLevelOfSameTechLevel(techLevel));
        requires.ForEach(require =>
        {
            // Each prerequisite must have a slot in this dialog, because the dictionary indexer
            // throws for a missing key.
            var from = this.slots[Prefix_Slot + require.Tech.Row + "_" + require.Tech.Tier];
            var to = this.slots[Prefix_Slot + techLevel.Tech.Row + "_" + techLevel.Tech.Tier];
            this.AddLinesBetweenSlots(from, to, isRequireTechLevelConfirm(require));
        });
    }

    void AddLinesBetweenSlots(TechSlot begin, TechSlot end, bool hightLight = false)
    {
        // begin is the prerequisite and end is the dependent. In the same row, one segment is
        // drawn per column step from begin.Col up to end.Col.
        if (begin.Row == end.Row)
        {
            for (int iter = begin.Col; iter < end.Col; ++iter)
            {
                this.LineTo(begin.Row, iter, end.Row, iter + 1, hightLight);
            }
        }
        else if (begin.Col == end.Col)
        {
            int minrow = Mathf.Min(begin.Row, end.Row);
            int differRow = Mathf.Abs(begin.Row - end.Row);
            for (int iter = minrow; iter < minrow + differRow; ++iter)
            {
                LineTo(iter, begin.Col, iter + 1, end.Col, hightLight);
            }
        }
        else
        {
            // Otherwise one step out of begin and one step into end are drawn, joined by a
            // vertical run at begin.Col+1. From (row 0, col 1) to (row 2, col 3) this draws
            // (0,1)-(0,2), (2,2)-(2,3), (0,2)-(1,2) and (1,2)-(2,2).
            LineTo(begin.Row, begin.Col, begin.Row, begin.Col + 1, hightLight);
            LineTo(end.Row, end.Col - 1, end.Row, (end.Col), hightLight);
            int minrow = Mathf.Min(begin.Row, end.Row);
            int differRow = Mathf.Abs(begin.Row - end.Row);
            for (int iter = minrow; iter < minrow + differRow; ++iter)
            {
                LineTo(iter, begin.Col + 1, iter + 1, begin.Col + 1, hightLight);
            }
        }
    }


    void LineTo(int beginRow, int beginCol, int endRow, int endCol, bool hightLight = false)
    {
        // The midpoint of the two cells in pixels: cells (0,1) and (0,2) with ColGap 200 give x
        // 300 and y 0, key "line_300_0".
        Vector3 position = new Vector3((beginCol + endCol) / 2f * ColGap, (beginRow + endRow) / 2f * RowGap, 0);

        string posKey = Prefix_Line + position.x + "_" + position.y;
        // A new key creates a segment. An existing highlighted one is only ever turned grey, so a
        // shared segment stays lit only if every path drawn through it is lit.
        if (!this.lines.ContainsKey(posKey) || (this.lines[posKey].HighLighted && !hightLight))
        {
            if (!lines.ContainsKey(posKey))
            {
                var newLine = Object.Instantiate(this.LinePrefab);
                newLine.name = posKey;
                newLine.transform.parent = this.GridParent;
                // Horizontal when the rows match, otherwise turned 90 degrees to run vertically.
                newLine.transform.localRotation = Quaternion.AngleAxis((beginRow == endRow) ? 0 : 90, Vector3.forward );
                newLine.transform.localScale = Vector3.one;
                newLine.transform.localPosition = position;

                SlotLine line = newLine.GetComponent<SlotLine>();
                line.position = new Vector2(position.x, position.y);
                line.HighLighted = hightLight;
                var sprite = newLine.GetComponent<UISprite>();
                // One cell gap plus 10, so adjacent segments overlap rather than leave seams.
                sprite.width = (beginRow == endRow)?(ColGap + 10): (RowGap+10);
                sprite.depth = Depth_Line;

                this.lines.Add(posKey, line);
            }
            else
            {
                SlotLine line = lines[posKey];
                line.HighLighted = hightLight;
            }
            // Both ends are re-checked whenever a segment is added or greyed, since either can
            // change whether a junction is needed.
            this.CheckAroundLineToAddCircle(beginRow, beginCol, endRow, endCol);
        }
    }
    void CheckAroundLineToAddCircle(int beginRow, int beginCol, int endRow, int endCol)
    {
        CheckAroundLineOneEnd(beginRow, beginCol);
        CheckAroundLineOneEnd(endRow, endCol);
    }

    void CheckAroundLineOneEnd(int Row, int Col)
    {
        int count = 0;
        int countHilight = 0;
        List<Vector2> dire = new List<Vector2>();
        // Probes the line key at each ResearchConst.Direction offset around this cell and records
        // which directions have a segment.
        for (int iter = 0; iter < ResearchConst.Direction.Count; ++iter)
        {
            string posKey = Prefix_Line
                + (Col + ResearchConst.Direction[iter].x) * ColGap
                + "_"
                + (Row + ResearchConst.Direction[iter].y) * RowGap;
            if (lines.ContainsKey(posKey))
            {
                ++count;
                if (lines[posKey].HighLighted)
                {
                    ++countHilight;
                }
                dire.Add(ResearchConst.Direction[iter]);
            }
        }
        // Three or more segments make a junction. With exactly two, a circle is added unless their
        // Direction indices are two apart.
        if (count > 2)
        {
            this.AddCircle(Row, Col, countHilight == count);
        }
        else if (count == 2 && Mathf.Abs(ResearchConst.Direction.IndexOf(dire[0]) - ResearchConst.Direction.IndexOf(dire[1])) != 2)
        {
            // A circle is lit only when every segment around the cell is highlighted.
            this.AddCircle(Row, Col, countHilight == count);
        }

    }

    void AddCircle(int Row, int Col, bool hightlight)
    {
        Vector3 position = new Vector3(Col * ColGap, Row * RowGap, 0);
        string posKey = Prefix_Circle + Row + "_" + Col;
        // An existing circle is kept as it is; its On/Off state is set only when it is first
        // created.
        if (!this.circles.ContainsKey(posKey))
        {
            var circle = Object.Instantiate(this.CirclePrefab);
            circle.name = posKey;
            SlotCircle slotCircle = circle.GetComponent<SlotCircle>();
            slotCircle.Enable = hightlight;
            circle.transform.parent = GridParent;
            circle.transform.localScale = Vector3.one;
            circle.transform.localPosition = position;
            circles.Add(posKey, slotCircle);
        }

    }


    List<TechLevel> FindRequireTechLevels(TechLevel techLevel)
    {
        List<TechLevel> retList = new List<TechLevel>();
        // Maps each required internal ID through GetTechLevel.
        foreach (int item in techLevel.RequiredTechs)
        {
            retList.Add(ResearchManager.inst.GetTechLevel(item));
        }
        return retList;

    }

    bool isRequireTechLevelConfirm(TechLevel techLevel)
    {
        return techLevel.IsCompleted;
    }

    private void ClearGrid()
    {
        slots.Clear();
        circles.Clear();
        lines.Clear();

        // Object.Destroy takes effect at the end of the frame, so childCount and the indices stay
        // stable during this loop; old children and new slots both exist until the frame ends.
        for (int iter = 0; iter < GridParent.childCount; ++iter)
        {
            Object.Destroy(GridParent.GetChild(iter).gameObject);
        }
    }

}
