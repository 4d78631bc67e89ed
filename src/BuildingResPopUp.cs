/*
 * Popup listing the items and resources an action lacks, with the gold needed to buy them. OnShow
 * copies the parameter, colors the gold red when it exceeds the player's currency, lays out the
 * shortage entries and subscribes Refresh to the Oscillator's secondEvent. Refresh recalculates
 * shortages from requireRes, rebuilds the layout only when they differ from those shown, and
 * recomputes the gold. Resource entries are pooled objects: gos holds the ones on screen and
 * GetItem reuses them before creating new ones. OnHide releases their textures, returns them to
 * resPool and unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class BuildingResPopUp : Popup
{
    #region 属性
    public GameObject ResGroup;
    public GameObject ItemGroup;
    public UILabel needGold;
    public UILabel actionType;
    public UILabel title;
    public UILabel content;
    /// <summary>
    /// What the action needs; every shortage and gold recalculation starts from this table.
    /// </summary>
    public Hashtable requireRes = null;
    public Color normarlColor;
    public EventDelegate ed;
    //需要的黄金数量
    private int gold = 0;
    //当为黄金购买资源的方式时调用增加黄金的回调
    private Action<int> buyResourCallBack;
    public Dictionary<string, int> mlackItem;
    public Dictionary<string, long> mlackRes;
    public float gapX;
    #endregion

    #region 公共方法
    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
        buyResourCallBack = null;
        ed = null;
    }

    /// <summary>
    /// The callback receives the gold amount passed in with the parameter, not the value
    /// RefreshGold recomputes.
    /// </summary>
    public void OnActionBtnPressed()
    {
        //点击操作按钮后可以操作资源不足的动作
        if (buyResourCallBack != null)
        {
            buyResourCallBack(gold);
        }
        UIManager.inst.CloseTopPopup();
    }
    #endregion

    #region 非公共方法
    private void Init()
    {
        // Every lacking item writes to the same label and texture found in ItemGroup.
        if (mlackItem.Count > 0)
        {
            ItemGroup.SetActive(true);
            Dictionary<string, int>.Enumerator em = mlackItem.GetEnumerator();
            while (em.MoveNext())
            {
                UILabel label = ItemGroup.GetComponentInChildren<UILabel>();
                label.text = em.Current.Value.ToString();

                UITexture texture = ItemGroup.GetComponentInChildren<UITexture>();
                BuilderFactory.Instance.HandyBuild(texture, em.Current.Key, null);
            }
        }

        if (mlackRes.Count > 0)
        {
            int count = mlackRes.Count;

            // Entries are centered on ResGroup's position, gapX apart. With a gap of 100 and x at
            // 0, three entries sit at -100, 0 and 100, and four at -150, -50, 50 and 150.
            List<Vector3> pos = new List<Vector3>(count);
            for (int i = 0; i < count; i++)
            {
                pos.Add(Vector3.zero);
            }
            Vector3 grouplocalpos = ResGroup.transform.localPosition;
            if(count % 2 == 0)
            {
                // Even counts start with the two middle slots half a gap either side, then fill
                // outward in pairs.
                for (int i = count / 2 - 1; i >= 0; i--)
                {
                    if(count / 2 - 1 == i)
                    {
                        pos[i] = new Vector3(grouplocalpos.x - gapX / 2, grouplocalpos.y, grouplocalpos.z);
                        pos[count - 1 - i] = new Vector3(grouplocalpos.x + gapX / 2, grouplocalpos.y, grouplocalpos.z);
                    }
                    else
                    {
                        Vector3 v1 = pos[i + 1];
                        Vector3 v2 = pos[count - 1 - (i + 1)];
                        pos[i] = new Vector3(v1.x - gapX, v1.y, v1.z);
                        pos[count - 1 - i] = new Vector3(v2.x + gapX, v2.y, v2.z);
                    }
                }
            }
            else
            {
                // Odd counts put the middle entry on the group position and mirror pairs outward;
                // a single entry sits at the group position.
                pos[count / 2] = grouplocalpos;
                for (int i = count / 2 - 1; i >= 0; i--)
                {
                    Vector3 v1 = pos[i + 1];
                    Vector3 v2 = pos[count - 1 - (i + 1)];
                    pos[i] = new Vector3(v1.x - gapX, v1.y, v1.z);
                    pos[count - 1 - i] = new Vector3(v2.x + gapX, v2.y, v2.z);
                }
            }

            //重用GameObject Item，优先使用缓存池中的Item Queue
            int index = 0;

            // Entries used in this pass; any left in gos afterwards were not reused and go back to
            // the pool.
            Queue<GameObject> tmpGos = new Queue<GameObject>();

            Dictionary<string, long>.Enumerator eem = mlackRes.GetEnumerator();
            while (eem.MoveNext())
            {
                string needres = eem.Current.Value.ToString();

                if (string.IsNullOrEmpty(needres))
                    continue;

                GameObject go = GetItem();

                if (!go.activeSelf)
                    NGUITools.SetActive(go, true);

                go.transform.localPosition = pos[index];

                //获取操作对象
                UILabel label = go.GetComponentInChildren<UILabel>();
                int needcount = 0;
                // Values beyond int range fail TryParse and show as 0.
                int.TryParse(needres, out needcount);
                label.text = Utils.FormatShortThousands(needcount);

                UITexture texture = go.GetComponentInChildren<UITexture>();
                BuilderFactory.Instance.HandyBuild(texture, eem.Current.Key, null);

                tmpGos.Enqueue(go);

                index++;
            }

            foreach (GameObject go in gos)
            {
                if (!tmpGos.Contains(go))
                {
                    resPool.Release(go);
                }
            }

            //pool中的Item根据情况fliter
            gos = tmpGos;
        }

        // ResGroup is the pool's template and entries are added under its parent, so the template
        // is hidden after layout.
        ItemGroup.SetActive(false);
        ResGroup.SetActive(false);
    }

    private Queue<GameObject> gos = new Queue<GameObject>(4);
    private GameObjectPool resPool = new GameObjectPool();
    private Dictionary<string, Texture2D> ImagePools = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Reuses an entry still held in gos before asking the pool for a new child of ResGroup's
    /// parent.
    /// </summary>
    private GameObject GetItem()
    {
        if (gos.Count > 0)
        {
            return gos.Dequeue();
        }

        return resPool.AddChild(ResGroup.transform.parent.gameObject);
    }
    #endregion

    #region 生命周期方法
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // The pool is bound to ResGroup on open and cleared on hide.
        resPool.Initialize(ResGroup, gameObject);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        mlackItem = param.lackItem;
        mlackRes = param.lackRes;

        actionType.text = param.action;
        needGold.text = param.gold.ToString();
        // The first gold color uses param.gold; later refreshes use the cost recomputed from
        // requireRes.
        if (param.gold > PlayerData.inst.hostPlayer.Currency)
        {
            needGold.color = Color.red;
        }
        else
        {
            needGold.color = normarlColor;
        }

        requireRes = param.requireRes;
        ed = param.ed;

        gold = param.gold;
        buyResourCallBack = param.buyResourCallBack;

        title.text = param.title;
        content.text = param.content;
        Init();
        // Refresh runs once right away, so shortages are checked against current holdings before
        // the first tick.
        Refresh(0);
        AddEventhandler();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        // Textures are released before Clear, because ReleaseTexture walks gos and Clear empties
        // it.
        ReleaseTexture();

        ItemGroup.SetActive(true);
        ResGroup.SetActive(true);
        Clear();

        RemoveEventhandler();
        ImagePools.Clear();
        resPool.Clear();
    }

    private void ReleaseTexture()
    {
        var texs = ItemGroup.GetComponentsInChildren<UITexture>();
        foreach(var t in texs)
        {
            BuilderFactory.Instance.Release(t);
        }
        foreach(var go in gos)
        {
            var t = go.GetComponentInChildren<UITexture>();
            BuilderFactory.Instance.Release(t);
        }
    }

    private void Clear()
    {
        foreach (GameObject go in gos)
        {
            resPool.Release(go);
        }

        gos.Clear();
    }

    /// <summary>
    /// 资源值更新
    /// </summary>
    /// <param name="food"></param>
    /// <param name="wood"></param>
    /// <param name="silver"></param>
    /// <param name="ore"></param>
    /// <param name="gold"></param>
    private void OnResourcesUpdated(long food, long wood, long silver, long ore, long gold)
    {
        //重新计算不足的资源
        Dictionary<string, long> lackRes = ItemBag.CalculateLackResources(requireRes);
        Dictionary<string, int> mlackItem = ItemBag.CalculateLackItems(requireRes);
        this.mlackItem = mlackItem;
        this.mlackRes = lackRes;

        Init();
        RefreshGold();
    }

    private void RefreshGold()
    {
        // With no requireRes or an empty one, the gold label keeps the amount set in OnShow.
        if (null != requireRes && requireRes.Count > 0)
        {
            int gold = ItemBag.CalculateCost(requireRes);
            needGold.text = gold.ToString();
            //先计算是否拥有足够的黄金
            if (gold > PlayerData.inst.hostPlayer.Currency)
            {
                needGold.color = Color.red;
            }
            else
            {
                needGold.color = normarlColor;
            }
        }
    }

    /// <summary>
    /// 城市资源更新
    /// </summary>
    /// <param name="obj"></param>
    private void OnCityDataChange(DB.CityMapData obj)
    {
        //重新计算不足的资源
        Dictionary<string, long> lackRes = ItemBag.CalculateLackResources(requireRes);
        Dictionary<string, int> mlackItem = ItemBag.CalculateLackItems(requireRes);
        this.mlackItem = mlackItem;
        this.mlackRes = lackRes;
        Clear();
        Init();
        RefreshGold();
    }
    #endregion

    private void AddEventhandler()
    {
        // Paired with RemoveEventhandler in OnHide, so the hidden popup stops refreshing.
        Oscillator.Instance.secondEvent += Refresh;
    }

    /// <summary>
    /// 事件响应
    /// </summary>
    private void Refresh(int time)
    {
        Dictionary<string, long> lackRes = ItemBag.CalculateLackResources(requireRes);
        Dictionary<string, int> mlackItem = ItemBag.CalculateLackItems(requireRes);
        Dictionary<string, int>.KeyCollection keys1 = mlackItem.Keys;
        // Item shortages are merged into the resource table, so after a rebuild they are laid out
        // as resource entries too; Add throws if an item key matches a resource key.
        foreach (string key in keys1)
        {
            lackRes.Add(key, mlackItem[key]);
        }

        bool needRefresh = false;
        Dictionary<string, long>.KeyCollection keys = lackRes.Keys;
        foreach (string key in keys)
        {
            // A rebuild is needed when a current shortage is new or its amount has changed.
            if (!mlackRes.ContainsKey(key))
            {
                needRefresh = true;
                break;
            }

            long v = lackRes[key];
            if (mlackRes[key] != v)
            {
                needRefresh = true;
                break;
            }
        }
        
        if(needRefresh)
        {
            mlackRes = lackRes;

            Clear();
            Init();
        }
        
        RefreshGold();
    }

    private void RemoveEventhandler()
    {
        // Checked first so teardown does not touch an Oscillator that is no longer available.
        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= Refresh;
    }

    #region 数据
    /// <summary>
    /// Built by the caller: the lack tables seed the first layout, requireRes drives later
    /// recalculation, and gold and buyResourCallBack serve the action button.
    /// </summary>
    public class Parameter : PopupParameter
    {
        public Dictionary<string, int> lackItem;
        public Dictionary<string, long> lackRes;

        public Hashtable requireRes;
        public string action;
        public int gold;
        public string content;
        public string title;
        public EventDelegate ed;
        public Action<int> buyResourCallBack;
    }
    #endregion
}
