/*
 * Draws one button of the touch circle from a CityCircleBtnPara and wires its clicks. Init picks
 * the atlas and sprite, greys inactive buttons, replaces any earlier attachment child, restarts
 * the delayed refresh and syncs the effect and badge. Awake must run first, because Init uses the
 * event trigger and atlas map that Awake sets up.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using System.Collections.Generic;


public class CityTouchCircleBtn : SceneUI
{
    public GameObject icon;
    public UILabel title;
    public UIAtlas gui_2;
    public UIAtlas basic_gui;
    public UISprite useUS;
    public GameObject effect;
    public UILabel badge;
    protected UIEventTrigger et;
    private CityCircleBtnPara mPara;
    private Coroutine refreshCoroutine;
    /// <summary>
    /// Maps AtlasType to the atlas name that AdjustAtlas compares against; filled in Awake.
    /// </summary>
    protected Dictionary<AtlasType, string> esPair = new Dictionary<AtlasType, string>(2);

    private const string BasicGui = "Basic_GUI";
    private const string Gui_2 = "GUI_2";

    protected const string attatchname = "attatchGO";

    public virtual void Init(CityCircleBtnPara para)
    {
        mPara = para;
        // AdjustAtlas runs before AdjustSprite so the sprite size is read from the chosen atlas.
        AdjustAtlas(esPair[para.at]);
        AdjustSprite(para.spritename);
        useUS.spriteName = para.spritename;
        useUS.gameObject.name = para.spritename;
        title.text = ScriptLocalization.Get(para.titleid);
        if (para.isActive)
        {
            GreyUtility.Normal(useUS.gameObject);
            // Click order: OnBtnClicked first, then the caller's delegate, then the circle's
            // Close.
            et.onClick.Clear();
            EventDelegate ed0 = new EventDelegate(OnBtnClicked);
            et.onClick.Add(ed0);
            et.onClick.Add(para.ed);
            EventDelegate ed = new EventDelegate(CityTouchCircle.Instance, "Close");
            et.onClick.Add(ed);
        }
        else
        {
            GreyUtility.Grey(useUS.gameObject);
            et.onClick.Clear();
            // Greyed buttons stay silent unless a warning key is given, which then shows as a
            // four-second toast.
            if (para.warnTextId != null)
            {
                WarningPara wp = new WarningPara();
                wp.titleId = para.warnTextId;
                EventDelegate ed = new EventDelegate(delegate()
                {
                    UI.UIManager.inst.toast.Show(ScriptLocalization.Get(para.warnTextId), null, 4f, true);
                });
                et.onClick.Add(ed);
            }
        }
        // attchment 处理
        Transform preAttChild = transform.FindChild(attatchname);
        if (null != preAttChild)
        {
            preAttChild.gameObject.SetActive(false);
            // Unparented before Destroy, which only takes effect at frame end, so a later
            // FindChild does not return the old child instead of the new attachment.
            preAttChild.parent = null;
            Destroy(preAttChild.gameObject);
        }
        
        if (null != para.attachment)
	    {
            GameObject gobAtt = Utils.DuplicateGOB(para.attachment, transform);
            gobAtt.name = attatchname;
	        CityTouchCircleBtnAttachment atthr = gobAtt.GetComponent<CityTouchCircleBtnAttachment>();
            if (null != atthr)
            {
                atthr.SeedData(para.attachmentpara);
            }
	    }
        // 刷新机制
        // Only one refresh runs at a time; a new Init replaces the pending one.
        if (refreshCoroutine != null)
        {
            StopCoroutine(refreshCoroutine);
            refreshCoroutine = null;
        }
        // A refresh starts only with both a non-zero delay and a replacement parameter.
        if (para.refreshTime != 0 && para.refreshPara != null)
        {
            refreshCoroutine = StartCoroutine(RefreshStates(para.refreshTime, para.refreshPara));
        }
        // effect
        if (null != effect)
        {
            if (para.needEffect && !effect.activeSelf)
            {
                effect.SetActive(true);
            }
            else if (!para.needEffect && effect.activeSelf)
            {
                effect.SetActive(false);
            }
        }
        // red point
        if (badge)
            NGUITools.SetActive(badge.gameObject, para.showRedPoint);
    }
    internal void Reset()
    {
    }
    /// <summary>
    /// Waits the delay, then re-runs Init with the replacement, which can itself schedule another
    /// refresh.
    /// </summary>
    IEnumerator RefreshStates(float p, CityCircleBtnPara cityCircleBtnPara)
    {
        yield return new WaitForSeconds(p);
        Init(cityCircleBtnPara);
    }
    protected void AdjustSprite(string p)
    {
        if (null == useUS)
	    {
            return;
	    }
        UISpriteData sd = useUS.atlas.GetSprite(p);
        if (sd != null)
        {
            // Keeps the sprite's aspect ratio at the current width; e.g. width 100 and a 50 by 80
            // sprite give height 160.
            float height = (float)useUS.width / (float)sd.width * sd.height;
            useUS.height = (int)height;
            useUS.transform.localScale = new Vector3(1, 1, 1);
        }

    }
    protected void AdjustAtlas(string name)
    {
        if (BasicGui == name)
        {
            useUS.atlas = basic_gui;
        }
        else if (Gui_2 == name)
        {
            useUS.atlas = gui_2;
        }
    }
    // Use this for initialization
    protected virtual void Awake()
    {
        // Gets or adds the trigger that Init fills with click delegates.
        et = gameObject.GetComponent<UIEventTrigger>();
        if (null == et)
        {
            et = gameObject.AddComponent<UIEventTrigger>();
        }

        esPair.Add(AtlasType.BasicGui, BasicGui);
        esPair.Add(AtlasType.Gui_2, Gui_2);
	}
	// Update is called once per frame
	void Update () {
    }

    public void OnBtnClicked()
    {
        //根据配置是否需要发送指引
        if (mPara.needEffect)
        {
            // The circle's Close, run later in the same click chain, sets NeedGuide back to false.
            LinkerHub.Instance.NeedGuide = true;
        }
    }
}
