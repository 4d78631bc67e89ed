/*
 * Main trial screen that lists one element per day in a scrolling grid and shows the selected
 * day's name, completion count, pass icon and the player's Merlin coin balance. Opening creates
 * MAX_DAY elements from a pool and requests the trial status. When the status arrives, the current
 * index is set to the helper's Day, every element is fed its data, and the grid scrolls to that
 * day and selects it. While shown, the dialog listens for user data changes to keep the coin
 * balance current.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class MerlinTrialsDialog : Dialog
{
    public UITexture _textureMerlinCoin;
    public GameObject _passIcon;
    public UILabel _eventName;
    public UILabel _eventCompleteStatus;
    public UILabel _merlinCoinValue;
    public UIGrid _grid;
    public UIScrollView _scrollView;
    public MerlinTrialElement _template;

    private int _curIndex = 0;
    private float _lastPositionX = 0;
    private readonly GameObjectPool _pool = new GameObjectPool();
    private readonly List<MerlinTrialElement> _elements = new List<MerlinTrialElement>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The subscription is removed in OnHide, so coin updates happen only while the dialog is
        // visible.
        DB.DBManager.inst.DB_User.onDataChanged += OnUserDataChanged;

        UpdateTrialInfo();
        UpdateCurrency();
    }

    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        base.OnOpen(orgParam);
        _pool.Initialize(_template.gameObject, _grid.gameObject);
        _template.gameObject.SetActive(false);
        InitUI();
        // With a callback, the helper decodes the status before OnRequestCallback runs, so Day and
        // the daily progress are current by then.
        MerlinTrialsHelper.inst.RequestMerlinStatus(OnRequestCallback);
    }

    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        base.OnHide(orgParam);
        DB.DBManager.inst.DB_User.onDataChanged -= OnUserDataChanged;
    }

    public override void OnClose(UIControler.UIParameter orgParam = null)
    {
        base.OnClose(orgParam);

        for (int i = 0, len = _elements.Count; i < len; ++i)
        {
            _elements[i].Dispose();
        }
        _elements.Clear();
        _pool.Clear();
        UIUtils.CleanGrid(_grid);
    }

    private void OnRequestCallback()
    {
        _curIndex = MerlinTrialsHelper.inst.Day;

        UpdateUI();
        FocusItem(_curIndex);
    }

    private void InitUI()
    {
        // Exactly MAX_DAY elements are created, and UpdateUI relies on this count when it indexes
        // _elements.
        for (int i = 0; i < MerlinTrialsHelper.MAX_DAY; ++i)
        {
            var go = _pool.AddChild(_grid.gameObject);
            MerlinTrialElement element = go.GetComponent<MerlinTrialElement>();
            _elements.Add(element);
        }
        _lastPositionX = 0;
    }

    private void UpdateUI()
    {
        for (int i = 0; i < MerlinTrialsHelper.MAX_DAY; ++i)
        {
            var element = _elements[i];
            element.gameObject.SetActive(true);
            element.FeedData(new MerlinTrialElementData() 
            { 
                day = i,
                active = (i == _curIndex), 
                rewardable = MerlinTrialsHelper.inst.IsRewardable(i), 
                onSelectHandler = OnSelectHandler 
            });
        }
        _grid.Reposition();
        UpdateTrialInfo();
        UpdateCurrency();
    }

    private void OnUserDataChanged(long uid)
    {
        // Changes for other users are ignored.
        if (uid == PlayerData.inst.uid)
        {
            UpdateCurrency();
        }
    }

    private void UpdateCurrency()
    {
        _merlinCoinValue.text = PlayerData.inst.userData.MerlinCoin.ToString();
    }

    private void UpdateTrialInfo()
    {
        MerlinTrialsGroupInfo info = ConfigManager.inst.DB_MerlinTrialsGroup.GetByDay(_curIndex);

        if (info == null)
            return;

        _eventName.text = info.LocName;
        int complete = MerlinTrialsHelper.inst.GetCompleteNumbers(_curIndex);
        // The localised text receives "0" and the completed count as its two arguments.
        _eventCompleteStatus.text = Utils.XLAT("trial_completed_num", "0", complete.ToString());
        _passIcon.SetActive(MerlinTrialsHelper.inst.IsGroupComplete(info.internalId));
        BuilderFactory.Instance.HandyBuild(_textureMerlinCoin, MerlinTrialsPayload.Instance.MerlinCoinImagePath, null, true, true, string.Empty);
    }

    private void FocusItem(int index)
    {
        float itemWidth = _grid.cellWidth;
        // The visible range for an item's left edge runs from 0 to the panel width minus one cell
        // width.
        float viewWidth = _scrollView.panel.width - itemWidth;
        var localPos = _elements[index].transform.localPosition;
        var offset = _scrollView.panel.clipOffset.x;
        var itemPositionX = localPos.x - offset;

        if (itemPositionX > 0 && itemPositionX < viewWidth)
        {
            OnSelectHandler(index);
        }
        else
        {
            float deltaWidth = 0;
            // Worked example: panel width 800 and cell width 200 give viewWidth 600; an item at
            // local x 900 with clip offset 100 sits at 800, so deltaWidth is 200 and the content
            // moves 200 left; an item at -50 moves the content 50 right.
            if (itemPositionX >= viewWidth)
            {
                deltaWidth = itemPositionX - viewWidth;
            }
            if (itemPositionX <= 0)
            {
                deltaWidth = itemPositionX;
            }
            _scrollView.MoveRelative(new Vector3(-deltaWidth, 0, 0));
            OnSelectHandler(index);
        }
    }

    private void OnSelectHandler(int index)
    {
        // Every element is deselected first, so an out-of-range index leaves nothing selected and
        // keeps _curIndex unchanged.
        for (int i = 0, len = _elements.Count; i < len; ++i)
        {
            _elements[i].SetSelected(false);
        }

        if (index < 0 || index >= _elements.Count)
            return;

        _elements[index].SetSelected(true);
        _curIndex = index;
        UpdateTrialInfo();
    }

    public void OnRedeemClick()
    {
        UIManager.inst.OpenDlg("MerlinTrials/MerlinExchangeStoreDlg", null, true, true, true);
    }

    public void OnTotalRankClick()
    {
        UIManager.inst.OpenDlg("MerlinTrials/MerlinTrialsRankDlg", new MerlinTrialsRankDlg.Parameter() { rankType = MerlinTrialsRankDlg.RankType.TOTAL }, true, true, true);
    }
}
