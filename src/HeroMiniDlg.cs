/*
 * Compact hero widget showing portrait, level, experience progress and a spirit bar. Enabling,
 * ForceRefresh and changes to the local player's hero or user record only set m_Refresh; Update
 * then runs at most one Refresh per frame, while the spirit bar updates every frame. PlayAnimation
 * shows the sprite animation, and Update hides it once it stops playing.
 */
using UnityEngine;

public class HeroMiniDlg : MonoBehaviour
{
	public UITexture heroPortrait;
	public UILabel level;
	public UISlider expProgress;
	public UISlider vitProgress;
	public UISpriteAnimation animation;
	public Transform effectroot;

    public SpiritDecreaseController spiritController;

    bool m_Play = false;
	bool m_Refresh = false;
	int m_LastPortrait = -1;
	string m_LastIcon = string.Empty;

	// Use this for initialization
	void Start()
	{
		m_Refresh = true;
		NGUITools.SetActive(animation.gameObject, false);
	}

	public void ForceRefresh()
	{
		m_Refresh = true;
	}

	void OnEnable()
	{
		m_Refresh = true;
		DB.DBManager.inst.DB_hero.onDataChanged += OnHeroInfoChanged;
		DB.DBManager.inst.DB_User.onDataChanged += OnUserDataChanged;
	}

	void OnDisable()
	{
		// Unsubscribing and hiding the animation are skipped while the engine is unavailable,
		// shutting down or not ready.
		if (GameEngine.IsAvailable && !GameEngine.IsShuttingDown && GameEngine.IsReady())
		{
			DB.DBManager.inst.DB_hero.onDataChanged -= OnHeroInfoChanged;
			DB.DBManager.inst.DB_User.onDataChanged -= OnUserDataChanged;

			NGUITools.SetActive(animation.gameObject, false);
		}
	}

	public void PlayAnimation()
	{
		NGUITools.SetActive(animation.gameObject, true);
		animation.ResetToBeginning();
		animation.Play();
		m_Play = true;
	}

	void Refresh()
	{
		// Any exception ends this refresh silently, and the widgets keep their previous values.
		try
		{
			var heroData = PlayerData.inst.heroData;

			if (heroData != null)
			{
				level.text = heroData.level.ToString();
				if (heroData.level == 0 || ConfigManager.inst.DB_Hero_Point.MaxLevel == 0 || heroData.level == ConfigManager.inst.DB_Hero_Point.MaxLevel)
				{
					expProgress.value = 0f;
				}
				else
				{
					// Progress is the fraction between this level's and the next level's required
					// experience: with 1000 and 1500 required and 1200 xp it is 200 / 500 = 0.4.
					// Level 0, the max level and a max level of 0 all show an empty bar.
					var cur = ConfigManager.inst.DB_Hero_Point[heroData.level].ExperienceRequired;
					var next = ConfigManager.inst.DB_Hero_Point[heroData.level + 1].ExperienceRequired;
					expProgress.value = (float)(heroData.xp - cur) / (next - cur);
				}
			}

			// The portrait is requested again only when the portrait number or icon string has
			// changed since the last request.
			if (m_LastPortrait != PlayerData.inst.userData.portrait || m_LastIcon != PlayerData.inst.userData.Icon)
			{
				CustomIconLoader.Instance.requestCustomIcon(heroPortrait, PlayerData.inst.userData.PortraitIconPath, PlayerData.inst.userData.Icon, false);

				m_LastPortrait = PlayerData.inst.userData.portrait;
                m_LastIcon = PlayerData.inst.userData.Icon;
            }

            UpdateSpiritSlider();
		}
		catch(System.Exception e)
		{
		}
	}

	void Update()
	{
		if (m_Play && !animation.isPlaying)
		{
			m_Play = false;
			NGUITools.SetActive(animation.gameObject, false);
		}

        UpdateSpiritSlider();

		if (m_Refresh)
		{
			m_Refresh = false;
			Refresh();
		}
	}

	void OnHeroInfoChanged(long id)
	{
		// Only events for the local player's id mark the widget for refresh.
		if (PlayerData.inst.uid == id)
		{
			m_Refresh = true;
		}
	}

	void OnUserDataChanged(long id)
	{
		if (PlayerData.inst.uid == id)
		{
			m_Refresh = true;
		}
	}

    private void UpdateSpiritSlider()
    {
        try
        {
            var heroData = PlayerData.inst.heroData;

            // Max spirit comes from the spirit_max config entry and defaults to 100; spirit 40 out
            // of 100 fills the bar to 0.4.
            var maxSpiritDBValue = ConfigManager.inst.DB_GameConfig.GetData("spirit_max");
            int maxSpirit = 100;
            if (maxSpiritDBValue != null)
            {
                maxSpirit = maxSpiritDBValue.ValueInt;
            }
            vitProgress.value = (float)heroData.spirit / (float)maxSpirit;
        }
        catch (System.Exception e)
        {
        }
    }
}
