/*
 * Lists the legends the player can still recruit as cards in a recycled horizontal scroll. Init
 * filters the config legends into an index-keyed dictionary, clones at most five cards from a
 * template, and lets the wrap content reuse them for all entries through InitItem. Legends whose
 * dragon_lair requirement is met appear normally. Beyond those, one group of higher-requirement
 * legends appears greyed and one more appears as a locked card. A successful recruit on any card
 * tears down and rebuilds the whole list, then scrolls back near the recruited position.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using DB;
using I2.Loc;

public class LegendRecruitment : UI.Dialog
{
    public const string markPic = "Texture/Legend/Image/card_hero_locked";

    public class Parameter : Dialog.DialogParameter { }

	#region References
	public UIScrollView sv;
	public UIWrapContent wc;
	public LegendCard lcTemplate;

	public UILabel title;
	public UILabel curLvl;

	public GameObject content;
	public GameObject noherohint;
 	#endregion

	private int pivot = 0;

	/// <summary>
	/// FilterLegend inserts keys 0, 1, 2 and so on without gaps, so they match the wrap content's
	/// real indexes.
	/// </summary>
	private Dictionary<int, LegendCard.Data> legends = new Dictionary<int, LegendCard.Data>();  // key - visual index, value - legend data

    private int greyLevel = -1;
    private int nplevel = -1;
    
    private bool greyPreview = false;
    private bool noPreview = false;

    List<GameObject> lcPool = new List<GameObject>();
    int specialcardnum = 0;

    public static int fakeMark = 100;

	#region UI
	public void OnCloseBtnPressed()
	{
		UIManager.inst.CloseDlg();
    }

    public void OnBackBtnPressed()
    {
        UIManager.inst.BackToPreDlg();
    }

	public void OpenHeroList() 
	{
		// When the back button is active, this returns to the previous dialog instead of opening a
		// new list dialog.
		if(uiManagerPanel.BT_Back.gameObject.activeSelf)
		{
			UIManager.inst.BackToPreDlg();
		}
		else
		{
			UIManager.inst.OpenDlg("Legend/LegendListDlg",null, true, true, true);	
		}
		
	}
	#endregion

	void Init()
	{
		title.text = ScriptLocalization.Get("hero_altar_uppercase_summon_hero", true);
		int curLevel = 0;
		BuildingController buildController = CitadelSystem.inst.GetBuildingByType("dragon_lair");
		if (null != buildController)
		{
			curLevel = buildController.mBuildingItem.mLevel;
		}
		// The level label shows 0 when the city has no dragon_lair building.
		curLvl.text = ScriptLocalization.Get("hero_altar_name", true) + " " + ScriptLocalization.Get("id_lv", true) + " " + curLevel;
		List<LegendInfo> allLegends = ConfigManager.inst.DB_Legend.Legends;
		
		FilterLegend(allLegends);
		// An empty list hides the scroll content, shows the no-hero hint, and creates no cards.
		if (legends.Count == 0) 
		{ 
			content.SetActive(false);
			noherohint.SetActive(true);
			return;
		}
		content.SetActive(true);
		noherohint.SetActive(false);

		Vector3 pos = wc.transform.localPosition;
		// The wrap content starts shifted left by one card width.
		pos.x = -lcTemplate.GetComponent<UIWidget>().width;

		wc.minIndex = 0;
        // The wrap range covers every entry: 8 legends give indexes 0 to 7, served by the five
        // cloned cards.
        wc.maxIndex = legends.Count - 1;
        wc.transform.localPosition = pos;
		
        GenerateCard();
		
		wc.SortBasedOnScrollMovement();
		sv.ResetPosition();
		wc.WrapContent();
	}

	/// <summary>
	/// Called directly by GenerateCard, and by the wrap content whenever a card is recycled to a
	/// new index. A card is greyed only while a grey preview exists and its required level equals
	/// the grey level. Otherwise its look is reset, because a recycled card may still carry grey
	/// from an earlier index.
	/// </summary>
	void InitItem(GameObject go, int wrapIndex, int realIndex)
	{
		// real index after mapping to the correct legend data which order by index previously in legend table
		int index = MappingToLegendIndex(realIndex);
		
		LegendCard lc = go.GetComponent<LegendCard>();
		LegendCard.Data data;
		if(legends.TryGetValue(index, out data))
		{
			lc.SeedData(data);
			lc.wrapIndex = wrapIndex;
			lc.realIndex = realIndex;
            
			if (greyPreview && data.reqLvl == greyLevel)
			{
				GreyUtility.Grey(lc.card.gameObject);
			}
            else
			{
				GreyUtility.Normal(lc.card.gameObject);
			}
		}
		else
		{
			Debug.LogWarning("wrong index " + index);
		}
	}

	// here do some mapping to make visual index equals to real index
	int MappingToLegendIndex(int realIndex)
	{
		int index = 0;

		{// current all visual index = real index
			index = realIndex;
		}


		return index;
	}

	/// <summary>
	/// Skips legends already under recruit. For example, with the building at level 3 and
	/// requirements in list order 1, 2, 5, 5, 7, 9: 1 and 2 are added normally, both 5s become grey
	/// previews, 7 becomes the single locked card, and 9 is dropped. The grey level is set by the
	/// first too-high legend in list order, not by the lowest requirement.
	/// </summary>
	void FilterLegend(List<LegendInfo> alllegends)
	{
		legends.Clear();
        greyPreview = false;
        noPreview = false;


		List<LegendData> legenddatas = DBManager.inst.DB_Legend.GetTotalUnderRecruitLegends();

		List<int> recruitedLegends = new List<int>();
		foreach(LegendData legenddata in legenddatas)
		{
			recruitedLegends.Add(legenddata.LegendID);
		}

		int curLevel = 0;
		BuildingController buildController = CitadelSystem.inst.GetBuildingByType("dragon_lair");
		if (null != buildController) {
			curLevel = buildController.mBuildingItem.mLevel;
		}

		int j = 0;
		for (int i = 0; i < alllegends.Count; i++)
		{
			int configId = alllegends[i].internalId;
			int reqLevel = GetRequirementBuildingLevel(alllegends[i]);
			
			if(!recruitedLegends.Contains(configId))
			{
                if (curLevel >= reqLevel)
				{
					LegendCard.Data data = new LegendCard.Data { configId = alllegends[i].internalId, image = alllegends[i].Image, name = alllegends[i].Loc_Name, reqLvl = reqLevel ,reqCoin = alllegends[i].cost.silver};
					legends.Add(j, data);
					j++;

				
				}
				else //below the dlr level
				{
					if(!greyPreview)
					{
						greyPreview = true;
						greyLevel = reqLevel;
					}

                    if (greyLevel == reqLevel)
                    {
                        LegendCard.Data data = new LegendCard.Data { configId = alllegends[i].internalId, image = alllegends[i].Image, name = alllegends[i].Loc_Name, reqLvl = reqLevel ,reqCoin = alllegends[i].cost.silver };
                        legends.Add(j, data);
                        j++;
                        specialcardnum++;
                    }
                    else if (!noPreview)
                    {
                        noPreview = true;
                        LegendCard.Data data = new LegendCard.Data { configId = alllegends[i].internalId, image = LegendRecruitment.markPic, name = alllegends[i].Loc_Name, reqLvl = reqLevel, reqCoin = alllegends[i].cost.silver };
                        legends.Add(j, data);
                        j++;
                        specialcardnum++;
                    }						
				}
			}
		}
	}

    /// <summary>
    /// Creates min(5, count) cards laid side by side by widget width. Each card subscribes to
    /// recruiteSuccess and goes into lcPool so Reset can destroy it.
    /// </summary>
    void GenerateCard()
    {
        for (int index = 0, imax = Mathf.Min(5, legends.Count); index < imax; index++)
        {
            GameObject newCard = Utils.DuplicateGOB(lcTemplate.gameObject, wc.transform);
            newCard.SetActive(true);
            Vector3 newpos = newCard.transform.localPosition;
            newpos.x = newCard.GetComponent<UIWidget>().width * index;
            newCard.transform.localPosition = newpos;

            InitItem(newCard, 0, index);

            newCard.GetComponent<LegendCard>().recruiteSuccess += OnRecruiteSuccess;
            lcPool.Add(newCard);
        }
    }

    /// <summary>
    /// The recruited legend is now under recruit, so Reset followed by Init rebuilds the list
    /// without it.
    /// </summary>
    void OnRecruiteSuccess( GameObject go, int wrapindex, int realindex)
    {

        AudioManager.Instance.PlaySound("sfx_hero_summoned", false);

        Reset();
        Init();

        // Scrolls by realindex card widths: realindex 3 with itemSize 200 moves -600 on x. The
        // bounds restriction then clamps the position if fewer cards remain.
        Vector3 pos = new Vector3((-realindex * wc.itemSize), 0f);
        sv.MoveRelative(pos);
        sv.InvalidateBounds();
        sv.RestrictWithinBounds(false);
    }

	/// <summary>
	/// Same rule as in LegendRecruitDlg: the first dragon_lair requirement level, or 0.
	/// </summary>
	private int GetRequirementBuildingLevel(LegendInfo legendInfo)
	{
		List<Requirements.RequireValuePair> requireInfo = legendInfo.require.RequireBuildings();
		foreach (var require in requireInfo)
		{
			BuildingInfo building = ConfigManager.inst.DB_Building.GetData(require.internalID);
			if (building != null && "dragon_lair" == building.Type)
				return building.Building_Lvl;
		}
		return 0;
	}

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        // Subscribed once per open and removed in OnClose, while the cards themselves are rebuilt
        // on every show.
        wc.onInitializeItem += InitItem;
    }

    
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        Reset();
    }

    void Reset()
    {
        legends.Clear();

        LegendCard[] lcs = wc.GetComponentsInChildren<LegendCard>();
        foreach (LegendCard lc in lcs)
        {
            lc.Reset();
        }
        
        for(int i =0; i< lcPool.Count;++i)
        {
            GameObject go = lcPool[i];
            
            if(null != go)
            {
                // Detaching before Destroy matters because Destroy takes effect only at the end of
                // the frame. When Init runs right after in OnRecruiteSuccess, the old cards are no
                // longer children of the wrap content.
                go.transform.parent = null;               
                Destroy(go);
                
            }
        }

        lcPool.Clear();


        // The grey level is reset here, since FilterLegend clears only the preview flags.
        greyLevel = -1;
        nplevel = -1;
        specialcardnum = 0;
      }

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);

		wc.onInitializeItem -= InitItem;

		LegendCard[] lcs = wc.GetComponentsInChildren<LegendCard>();
		foreach (LegendCard lc in lcs)
		{
			lc.Clear();
		}
	}

}
