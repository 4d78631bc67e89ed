/*
 * Fills a war overview header: player name, portrait, position, power lost and troops lost, the
 * dragon skill panel or a no-dragon label, and a row of legend items. CreateParliament loads the
 * ParliamentHeroItem prefab and places one instance per legend entry in a horizontal row.
 * DestroyAllHeroBookItem destroys those instances and releases the portrait texture, and must run
 * before the row is built again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WarOverview : MonoBehaviour {

    public class Data
    {
        public string name;
        public string icon;
        public bool isNpc;
        public bool isMerlinTrials;
        public string setIcon;
        public string k;
        public string x;
        public string y;
        public long powerlost = 0;
        public long trooplost = 0;
        public Hashtable dsht = null;
        public List<Hashtable> mylegend = null;
    }
    const float parliaGapX = 30.0f;
    public GameObject parliaContainer;
    public UILabel playername;
    public UITexture icon;
    public UILabel position;
    public UILabel powerlost;
    public DragonSkillForWarReportComponent dsc;
    public UILabel nodragonlbl;
    public UILabel nolegendlbl;
    public UILabel trooplost;
    /// <summary>
    /// Every legend item created, kept so DestroyAllHeroBookItem can remove them all.
    /// </summary>
    List<ParliamentHeroItem> _AllParliamentHeroItem = new List<ParliamentHeroItem>();

    public void SeedData(Data d)
    {
        playername.text = d.name;
        // Portrait source: Merlin trials and other players both use d.icon through different
        // loaders, while NPCs always get the anonymous player portrait.
        if (d.isMerlinTrials)
        {
            BuilderFactory.Instance.HandyBuild(icon, d.icon, null, true, true, string.Empty);
        }
        else if (!d.isNpc)//非NPC
        {
            CustomIconLoader.Instance.requestCustomIcon(icon, d.icon, d.setIcon, false);//此时不用显示怪物图片
        }
        else//NPC
        {
            BuilderFactory.Instance.HandyBuild(icon, "Texture/Hero/Portrait_Icon/player_anonymous", null, true, false, string.Empty);
        }
        position.text = " X: " + d.x +" Y: "+ d.y;
        // The position label is hidden only when both x and y are empty; if either one is set, the
        // full text still shows.
        if(string.IsNullOrEmpty(d.x) && string.IsNullOrEmpty(d.y))
        {
            NGUITools.SetActive(position.gameObject, false);
        }
        powerlost.text =  "-" + d.powerlost.ToString();

        // A null dsht shows the no-dragon label in place of the dragon skill panel.
        if(d.dsht!=null)
        {
            dsc.gameObject.SetActive(true);
            dsc.FeedData<DragonSkillForWarReportComponentData>(d.dsht);
            nodragonlbl.gameObject.SetActive(false);
        }
        else
        {
            dsc.gameObject.SetActive(false);
            nodragonlbl.gameObject.SetActive(true);
        }
        
        // Without a parliaContainer, the legend section and its empty label are left untouched.
        if (null != parliaContainer)
        {
            if(d.mylegend != null && d.mylegend.Count > 0)
            {
                parliaContainer.gameObject.SetActive(true);
                CreateParliament(d.mylegend);
                nolegendlbl.gameObject.SetActive(false);
            }
            else
            {
                 parliaContainer.gameObject.SetActive(false);
                 nolegendlbl.gameObject.SetActive(true);
            }

        }

        trooplost.text = d.trooplost.ToString();
    }

    /// <summary>
    /// 创建创建议员列表。
    /// </summary>
    public void CreateParliament(List<Hashtable> myLegend)
    {
        UnityEngine.Object _resource = AssetManager.Instance.HandyLoad("Prefab/UI/Common/ParliamentHeroItem",null );
        GameObject _HeroBookItemTemplate = (_resource as GameObject);
        int index = 0;
        foreach (var data in myLegend)
        {
            // index sets each item's slot in the row, counting from 0 in list order.
            ParliamentHeroItem _HeroBookItem = CreateHeroBookItem(_HeroBookItemTemplate, index);
            DB.LegendCardData newdata = new DB.LegendCardData();
            // Each hashtable is decoded into a fresh LegendCardData before it is shown.
            newdata.Decode(data, 0);
            _HeroBookItem.SetData(newdata, true, false);
            _HeroBookItem.ShowlabelLevel(true);
            index++;
        }

    }

    /// <summary>
    /// 创建一个议员组件。
    /// </summary>
    protected ParliamentHeroItem CreateHeroBookItem(GameObject _HeroBookItemTemplate, int count)
    {
        GameObject go = GameObject.Instantiate(_HeroBookItemTemplate) as GameObject;
        ParliamentHeroItem item = go.GetComponent<ParliamentHeroItem>();
        _AllParliamentHeroItem.Add(item);
        go.transform.SetParent(parliaContainer.transform);
        // The x offset is (item width + 30) times count; with a width of 80 the items sit at 0,
        // 110 and 220.
        go.transform.localPosition = Vector3.zero + Vector3.right * (go.GetComponent<UIWidget>().width + parliaGapX) * count;
        go.transform.localScale = Vector3.one;
        return item;
    }


    /// <summary>
    /// 清空所有创建出来的类型组件
    /// </summary>
    public void DestroyAllHeroBookItem()
    {
        foreach (ParliamentHeroItem item in _AllParliamentHeroItem)
        {
            // Entries destroyed elsewhere compare equal to null in Unity and are skipped.
            if (item != null)
            {
                item.gameObject.transform.SetParent(null);
                MonoBehaviour.Destroy(item.gameObject);
            }
        }
        BuilderFactory.Instance.Release(icon);
        _AllParliamentHeroItem.Clear();
    }
}
