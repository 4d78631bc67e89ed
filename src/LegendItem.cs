/*
 * Provides two slot widgets for showing a legend. LegendItem looks up a legend's stored data and
 * its config by id, then shows level, power, a march marker and one icon per troop type its config
 * has. When tapped while its info button is visible, it raises LegendClickHandler with the id.
 * LegendItemUI shows only a config icon and raises its handler for positive ids. Clear in each
 * widget releases the icon texture and hides the content.
 */
using System;
using UnityEngine;
using DB;

/// <summary>
/// Legend item.
/// </summary>
public class LegendItem : MonoBehaviour
{
	public UITexture legendIconTexture;
	public UILabel legendLevel;
	public UILabel legendPower;
    public UIButton legendinfo;
    public GameObject content;

    public UISprite marchImage;
    public UIGrid grid;

    public GameObject infantry;
    public GameObject ranged;
    public GameObject cavalry;
    public GameObject siege;

    /// <summary>
    /// Zero or less means no legend, and clicks are then ignored.
    /// </summary>
    [NonSerialized]
	public long legendID;

	public Action<long> LegendClickHandler;
	public void SetData(long legendid)
	{
		legendID = legendid;
		UpdateUI();
	}

    public void HideContent()
    {
        NGUITools.SetActive(content, false);
    }

	private void UpdateUI()
	{
        NGUITools.SetActive(content, true);
        LegendInfo info = ConfigManager.inst.DB_Legend.GetLegendInfo((int)legendID);
		DB.LegendData data = DB.DBManager.inst.DB_Legend.GetLegend(legendID);
        legendLevel.text = I2.Loc.ScriptLocalization.Get("id_lv", true) + data.Level.ToString() + "";
        legendPower.text = data.Power.ToString();
        // The march marker shows only while the legend's status is March.
        NGUITools.SetActive(marchImage.gameObject, data.Status == (int)LEGEND_STATUS.March);
		BuilderFactory.Instance.HandyBuild(legendIconTexture, info.Icon, null, true);
        NGUITools.SetActive(infantry, info.Infantry > 0);
        NGUITools.SetActive(ranged, info.Ranged > 0);
        NGUITools.SetActive(cavalry, info.Cavalry > 0);
        NGUITools.SetActive(siege, info.Siege > 0);

        // Repositions the grid so the shown troop icons close up around the hidden ones.
        grid.repositionNow = true;
        grid.Reposition();
    }

    public void LegendIconClick()
    {
        if (legendinfo.gameObject.activeSelf && LegendClickHandler != null && legendID > 0)
        {
            LegendClickHandler(legendID);
        }
    }

    public void HideInfo()
    {
        NGUITools.SetActive(legendinfo.gameObject, false);
    }

	public void Clear()
	{
        // Shows the info button again while hiding the content and dropping the handler, so a
        // cleared item needs SetData and a new handler before it reacts to taps.
        NGUITools.SetActive(legendinfo.gameObject, true);
        BuilderFactory.Instance.Release(legendIconTexture);
        NGUITools.SetActive(content, false);
		LegendClickHandler = null;
	}
}

public class LegendItemUI: MonoBehaviour
{
    public UITexture legendIconTexture;
    public UILabel legendLevel;
    public UILabel legendPower;
    public UIButton legendinfo;
    public GameObject content;

    [NonSerialized]
    public long legendID;
    public Action<long> LegendClickHandler;

    // Use this for initialization
    void Start()
    {

    }

    public void LegendIconClick()
    {
        // Unlike LegendItem, this does not check whether the info button is visible.
        if (LegendClickHandler != null && legendID > 0)
        {
            LegendClickHandler(legendID);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
   
    public void SetLengendInfo(LegendInfo  info) 
    {
        BuilderFactory.Instance.HandyBuild(legendIconTexture, info.Icon, null, true);
        NGUITools.SetActive(content, true);
        legendinfo.gameObject.SetActive(true);
    }

    public void Clear()
    {
        BuilderFactory.Instance.Release(legendIconTexture);
        NGUITools.SetActive(content, false);
        legendinfo.gameObject.SetActive(false);
    }
}
