/*
 * Shows a dig site's progress bar and countdown on a tile banner, recomputed on every Oscillator
 * update tick while enabled. UpdateUI(tile) caches the tile, and the root node is hidden whenever
 * the tile or its dig site data is missing.
 */
using UnityEngine;
using System;

public class PVPDigsiteBanner : SpriteBanner
{
	public GameObject m_RootNode;
	public UISpriteMeshProgressBar m_Slider;
	public TextMesh m_TextTime;

	private TileData m_TileData = null;

	public override void UpdateUI(TileData tile)
	{
		base.UpdateUI(tile);

		if(m_TileData != tile)
		{
			m_TileData = tile;
		}

		UpdateUI();
	}

	public void OnEnable()
	{
		Oscillator.Instance.updateEvent += OnUpdate;
	}
	
	public void OnDisable()
	{
		if(Oscillator.IsAvailable)
		{
			Oscillator.Instance.updateEvent -= OnUpdate;
		}
	}
	
	protected void OnUpdate(double delta)
	{
		UpdateUI();
	}
	
	private void UpdateUI()
	{
		if(m_TileData != null)
		{
			DB.DigSiteData digSiteData = m_TileData.DigSiteData;
			if(digSiteData != null)
			{
				m_RootNode.SetActive(true);
				var mapInfo = ConfigManager.inst.DB_TreasureMap.Get(digSiteData.ConfigId);
				long timeLeft = 0;
				// With no march on the tile the full DigTime is shown; otherwise the server time
				// elapsed since DigStartTime is subtracted.
				if(m_TileData.MarchID == 0)
				{
					timeLeft = digSiteData.DigTime;
				}
				else
				{
					timeLeft = digSiteData.DigTime - (NetServerTime.inst.ServerTimestamp - digSiteData.DigStartTime);
				}
				// Example: dig_time 600 and timeLeft 150 give 450/600 = 0.75; overrun time is
				// clamped to a full bar and shown as 0.
				float progress = (float)(mapInfo.dig_time - timeLeft) / (float)mapInfo.dig_time;
				progress = Mathf.Clamp01 (progress);
				timeLeft = Math.Max(0,timeLeft);
				m_Slider.SetProgress(progress);
				m_TextTime.text = Utils.FormatTime1((int)timeLeft);
			}
			else
			{
				OnError();
			}
		}
		else
		{
			OnError();
		}
	}
	
	private void OnError()
	{
		m_RootNode.SetActive(false);
	}
}
