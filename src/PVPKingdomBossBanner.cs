/*
 * Map banner for a kingdom boss tile: after the base banner update, it shows the boss's configured
 * name and level and its remaining troops as a percentage and a progress bar.
 */
using UnityEngine;

public class PVPKingdomBossBanner : SpriteBanner
{
	[SerializeField]
	protected TextMesh m_bossName;
	[SerializeField]
	protected TextMesh m_bossLevel;
	[SerializeField]
	protected UISpriteMesh m_circle;
	[SerializeField]
	protected TextMesh m_progressDesc;
	[SerializeField]
	protected UISpriteMeshProgressBar m_troopProgressBar;

    public override void UpdateUI(TileData tile)
    {
        base.UpdateUI(tile);
        DB.KingdomBossData data = tile.KingdomBossData;
        if (data != null)
        {
            KingdomBossStaticInfo si = ConfigManager.inst.DB_KingdomBoss.GetItem(data.configId);
            if (si != null)
            {
                m_bossName.text = si.LocalName;
                m_bossLevel.text = si.BossLevel.ToString();
            }
            // Share is CurrentTroopCount / StartTroopCount as floats. For example, 250 of 1000
            // gives 0.25, shown as "25.00%". Name and level keep their old text when the config
            // entry is missing.
            m_progressDesc.text = string.Format("{0:0.00%}", (float)data.CurrentTroopCount / (float)data.StartTroopCount);
            m_troopProgressBar.SetProgress((float)data.CurrentTroopCount / (float)data.StartTroopCount);
        }
    }
  
}
