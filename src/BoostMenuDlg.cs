/*
 * Builds the boost overview dialog with one BoostContainer per boost category: battle, economy and
 * general, or just the one category passed in the open parameter. On open it removes the previous
 * containers. If the player is in an alliance, it first requests alliance temple magic data from
 * the server and builds the containers in the reply; otherwise it builds them at once. Each
 * container reports back through OnRePositionHandler, and the table is laid out only after the
 * expected number of reports.
 */
using DB;
using UnityEngine;
using UI;

public class BoostMenuDlg : UI.Dialog
{

    public BoostContainer containerPrefab;

    public UIScrollView scrollView;
    public UITable container;
    private BoostMenuDlgParameter param = null;
    private BetterList<BoostContainer> _containers = new BetterList<BoostContainer>();
    private BetterList<BoostContainerData> _totalData = new BetterList<BoostContainerData>();

    private BoostCategory DisplayCategory = BoostCategory.none;
    /// <summary>
    /// Set in OnDestroy so that a server reply arriving late does not build containers on a
    /// destroyed dialog.
    /// </summary>
    private bool _isDestroy = false;
    private int index;
    /// <summary>
    /// Number of container reports that OnRePositionHandler waits for. UpdateUI sets it, and
    /// AddBoostContainer lowers it for each empty category.
    /// </summary>
    private int count = 3;

    public class BoostMenuDlgParameter : Dialog.DialogParameter
    {
        public BoostCategory DisplayCategory = BoostCategory.none;
        /// <summary>
        /// When false, RestScrollView keeps the current scroll offset; BoostsItemsDlg asks for this
        /// when returning here.
        /// </summary>
        public bool IsResetPosition = true;
    }

    public void OnBackBtPress()
    {
        UIManager.inst.BackToPreDlg();
    }

    void LoadMagic()
    {

        RequestManager.inst.SendRequest("AllianceTemple:loadMagicBenefit", Utils.Hash("alliance_id", PlayerData.inst.allianceId), LoadDataCallBack);

    }

    void OnDestroy()
    {
        _isDestroy = true;
    }

    void LoadDataCallBack(bool success, object result)
    {
        // UpdateUI runs whether or not the request succeeded; only destruction of the dialog stops
        // it.
        if (!_isDestroy)
        {
            UpdateUI();
        }
       

    }
    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        param = (orgParam as BoostMenuDlgParameter);
        Clear();

        if (param != null)
        {
            DisplayCategory = param.DisplayCategory;
        }
        else
        {
            DisplayCategory = BoostCategory.none;
        }

        if (PlayerData.inst.allianceId > 0)
        {
            LoadMagic();
        }
        else
        {
            UpdateUI();
        }
    }

    void RestScrollView()
    {
        // A missing parameter is treated as a request to reset.
        if (param == null)
        {
            scrollView.ResetPosition();
        }
        if (param != null && param.IsResetPosition)
        {
            scrollView.ResetPosition();
        }
    }

    public override void OnClose(UI.UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        Clear();
    }

    private void UpdateUI()
    {
        if (DisplayCategory == BoostCategory.none)
        {
            // For example, if the economy category is empty, count drops from 3 to 2, so the
            // layout runs after the second report.
            count = 3;
            AddBoostContainer(BoostCategory.battle);

            AddBoostContainer(BoostCategory.economy);
            
            AddBoostContainer(BoostCategory.general);
        }
        else
        {
            count = 1;
            AddBoostContainer(DisplayCategory);
        }
   
    }

    void OnRePositionHandler()
    {
        index++;
        // index counts reports across calls and returns to 0 once all have arrived, ready for the
        // next build.
        if(index==count)
        {
            index = 0;
            container.repositionNow = true;
            container.Reposition();
            RestScrollView();
        }
    }


    void OnRestComplete()
    {
        container.onReposition -= OnRestComplete;
        NGUITools.AddWidgetCollider(container.gameObject, true);
    }

    void AddBoostContainer(BoostCategory category)
    {
        BoostContainerData data = new BoostContainerData(category);

        if (data.IsEmpty())
        {
            count--;
            return;
        }
        // The template is switched on only while cloning, so the copy starts active, and is then
        // hidden again.
        containerPrefab.gameObject.SetActive(true);

        GameObject obj = NGUITools.AddChild(container.gameObject, containerPrefab.gameObject);
        BoostContainer ctn = NGUITools.AddMissingComponent<BoostContainer>(obj);
        // Hooked up before SetData, so a report raised during SetData is still counted.
        ctn.OnRepositionHandler = OnRePositionHandler;
        ctn.SetData(data);

        _totalData.Add(data);
        _containers.Add(ctn);
        containerPrefab.gameObject.SetActive(false);
    }

    void Clear()
    {
        foreach (var item in _totalData)
        {
            item.Clear();
        }

        foreach (var item in _containers)
        {
            item.gameObject.SetActive(false);
            item.Clear();
            NGUITools.Destroy(item.gameObject);
        }

        _totalData.Clear();
        _containers.Clear();
    }
}
