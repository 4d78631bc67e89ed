/*
 * Fills the dragon power panel. It shows the current power value and an icon, the experience
 * within the current level against the next level's threshold, the level number and a bar driven
 * by the dark-side skill progress. Clear releases the icon texture that Refresh builds.
 */
using UnityEngine;
using I2.Loc;

public class DragonPowerItem : MonoBehaviour
{
    public UILabel power;
    public UISprite darkSprite;
    public UISprite lightSprite;
    public UIProgressBar expBar;
    public UILabel exp;
    public UILabel level;
    public UITexture powerIcon;
    public UIProgressBar progressBar;
    public void Clear()
	{
		BuilderFactory.Instance.Release(powerIcon);
	}
    /// <summary>
    /// Progress is measured within the current level. With a level threshold of 1000, a next
    /// threshold of 1500 and a total Xp of 1200, the label reads "200/500" and the bar shows 0.4.
    /// </summary>
    public void Refresh()
    {
        power.text = PlayerData.inst.userData.dragon_power.ToString();

        string path = "Texture/Dragon/icon_dragon_power_dark_light_ratio";
        BuilderFactory.Instance.HandyBuild(powerIcon, (path), null, true, false, string.Empty);


        DragonInfo currInfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level);
        //exp
        if (expBar != null)
        {
            DragonInfo nextInfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level + 1);
            NGUITools.SetActive(expBar.gameObject, true);
            if (nextInfo != null)
            {
                long currXp = PlayerData.inst.dragonData.Xp - currInfo.exp;
                long needXp = nextInfo.exp - currInfo.exp;
                float progress = currXp / (float)needXp;
                expBar.value = progress;
                exp.text = currXp.ToString() + "/" + needXp.ToString();
            }
            else
            {
                expBar.value = 1;
                exp.text = ScriptLocalization.Get("dragon_max_level");
            }

            if (level != null)
            {
                level.text = PlayerData.inst.dragonData.Level.ToString();
            }


        }
        // The bar shows the complement of the dark progress, so a Dark_Progress of 0.3 gives 0.7.
        progressBar.value = 1f - PlayerData.inst.dragonData.Skill_cost.Dark_Progress;

    }
}
