/*
 * Wraps one march record from DB_March and the troop view that draws it. The constructor loads the
 * record, collects the rally joiners' march ids, then tries CreateView, which builds a view only
 * in PVP or Pit mode and only outside eight excluded states. UpdateMarchData, ReloadControler and
 * Recall call CreateView first, so a view can appear once the state allows it. Dispose clears the
 * record and disposes the view, except while an existing view reports CanDone false, when it only
 * hands the rally list to the view.
 */
using UnityEngine;
using System.Collections.Generic;

namespace March
{
    public class March
    {
        DB.MarchData _marchData;
        public MarchViewControler troopsView;
        //联盟集结的加入队伍信息
        public List<long> rallyJoinMarchId = new List<long>();

        public March(long marchId)
        {
            _marchData = DB.DBManager.inst.DB_March.Get(marchId);
            if (_marchData != null)
            {
                // Runs before CreateView, so rallyJoinMarchId is already filled before any view
                // exists.
                InitRallyMarchId(_marchData.rallyId);
            }
            CreateView();
        }

        public DB.MarchData marchData
        {
            get { return _marchData; }
        }

        /// <summary>
        /// Skips rally ids of zero or below. Each joined slot adds its march id once; Contains
        /// keeps duplicates out, so two slots that both hold march id 7 leave a single 7 in the
        /// list.
        /// </summary>
        void InitRallyMarchId(long rallyId)
        {
            if (rallyId > 0)
            {
                DB.RallyData data = DB.DBManager.inst.DB_Rally.Get(rallyId);
                if (data != null)
                {
                    foreach (var item in data.slotsInfo_joined)
                    {
                        long marchID = item.Value.marchId;
                        if (!rallyJoinMarchId.Contains(marchID))
                        {
                            rallyJoinMarchId.Add(marchID);
                        }
                    }
                }
            }
        }

        // 显示 一队军队
        public void CreateView()
        {
            // CreateView reads _marchData.state only when _marchData is set; with no data it
            // makes no view.
            if (troopsView == null && _marchData != null)
            {
                if (GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode
                    || GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PitMode)
                {
                    // A march in any of these eight states, such as gathering, gets no view; a
                    // march in any other state gets one.
                    if (
                        //集结行军
                        _marchData.state != DB.MarchData.MarchState.gathering &&
                        _marchData.state != DB.MarchData.MarchState.encamping &&
                        _marchData.state != DB.MarchData.MarchState.reinforcing &&
                        _marchData.state != DB.MarchData.MarchState.holding_wonder &&
                        _marchData.state != DB.MarchData.MarchState.building &&
                        _marchData.state != DB.MarchData.MarchState.defending_fortress &&
                        _marchData.state != DB.MarchData.MarchState.demolishing_fortress &&
                        _marchData.state != DB.MarchData.MarchState.rallying)
                    {
                        // troopsView is set only here and only while it is null, so repeated calls
                        // request at most one view until DeleteView or DisposeView clears it.
                        troopsView = PVPSystem.Instance.troopViewManager.GetTroopView(_marchData.marchId);
                        troopsView.marchData = marchData;
                        troopsView.owner = this;
                    }
                }
            }
        }

        // 隐藏 一队军队
        public void DeleteView()
        {
            if (troopsView != null)
            {
                troopsView.ReleaseTroops();
                troopsView = null;
            }
        }

        // 更新 一队军队 外形
        public void UpdateMarchData(DB.MarchData data)
        {
            if (data == null)
                return;

            // The view decision uses the stored _marchData state, not the state in data; data is
            // only passed on to the view.
            CreateView();

            if (troopsView != null)
                troopsView.UpdateData(data);
        }

        //采用老的MarchControler来更新
        public void ReloadControler()
        {
            if (marchData == null)
                return;

            CreateView();
            if (troopsView != null)
            {
                troopsView.ReloadControler();
            }
        }

        public void Recall()
        {
            if (marchData == null)
                return;

            CreateView();
            if (troopsView != null)
                troopsView.ReloadControler();
        }

        public void ClearData()
        {
            if (_marchData == null)
                return;

            // The id is read before the field is nulled so DisposeMarch can still receive it, and
            // nulling first makes later calls on this object return early.
            long MarchID = _marchData.marchId;
            _marchData = null;

            GameEngine.Instance.marchSystem.DisposeMarch(MarchID);
        }

        //联盟攻打完成
        public void RallyAttackDone()
        {
            if (marchData == null)
                return;

            if (troopsView != null)
                troopsView.SetRallyAttackDone();
        }

        //打碎要塞
        public void FortressAttackDone()
        {
            if (marchData == null)
                return;

            if (troopsView != null)
                troopsView.SetFortressAttackDone();
        }

        // 完全 释放消息  
        public void DisposeView()
        {
            // Unlike DeleteView, the view is released only while PVPSystem is available and has a
            // troop view manager; otherwise troopsView stays set.
            if (troopsView != null && PVPSystem.Instance.IsAvailable && PVPSystem.Instance.troopViewManager != null)
            {
                troopsView.ReleaseTroops();
                troopsView = null;
            }
        }

        public void Dispose()
        {
            // With no view, or with a view whose CanDone is true, the data is cleared and the view
            // disposed; otherwise nothing is cleared.
            if (troopsView != null && troopsView.CanDone)
            {
                ClearData();
                DisposeView();
            }
            else if(troopsView==null)
            {
                ClearData();
                DisposeView();
            }
            else
            {
                // The view receives the same list object, not a copy, so later additions through
                // either reference are seen by both.
                troopsView.rallyJoinMarchId = rallyJoinMarchId;
            }
        }
    }
}
