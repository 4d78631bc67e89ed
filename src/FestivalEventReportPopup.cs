/*
 * Shows a festival boss battle report. OnShow deserializes the "data" entry of the mail hashtable.
 * Init then fills the leader row and, when the boss id has config data, the boss row and damage
 * slider. The reward list comes from the base class's AnalyzeRewards.
 */
using Pathfinding.Serialization.JsonFx;

public class FestivalEventReportPopup : BaseReportPopup
{
	public class FestivalEventReportContent
	{
		public string name;
		public string acronym;
		public string portrait;
		public string icon;
		public float killed;
		public int loss;
		public int injured;
		public int boos_id;
		public float loss_rate;
		public RewardData reward_data;

		/// <summary>
		/// With acronym "AB" and name "X" this gives "(AB)X"; without an acronym it is just the
		/// name.
		/// </summary>
		public string fullname
		{
			get
			{
				if (acronym != null)
				{
					return "(" + acronym + ")" + name;
				}
				else 
					return name;
			}
		}
	}

	private FestivalEventReportContent ferc;
	public Icon leader;
	public Icon boss;
	public UISlider damageSlider;
	public RewardItemComponent ric;

	public FestivalEventReportPopup ()
	{
	}

	private void Init()
	{
		BuilderFactory.Instance.HandyBuild (headerTexture, "Texture/GUI_Textures/mail_report_winner");
		// killed is already a percentage, so only "%" is appended to it.
		leader.SetData ("Texture/Hero/Portrait_Icon/player_portrait_icon_" + ferc.portrait, ferc.icon, new string[]{
			ferc.fullname,
			ferc.killed+"%",
			ferc.loss.ToString(),
			ferc.injured.ToString()
		}
		);

		WorldBossStaticInfo wbsi = ConfigManager.inst.DB_WorldBoss.GetData (ferc.boos_id);
		// loss_rate is a fraction: 0.5 shows "50%" and fills half the slider. An unknown boss id
		// leaves the boss row and the slider unset.
		if (wbsi != null) 
		{
			boss.SetData(wbsi.ImagePath, new string[]{wbsi.LocalName, (ferc.loss_rate*100)+"%"});
			damageSlider.value = ferc.loss_rate;
		}

		ric.FeedData (AnalyzeRewards (ferc.reward_data));
	}

	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		string jsonstr = Utils.Object2Json (param.hashtable ["data"]);
		ferc = JsonReader.Deserialize<FestivalEventReportContent> (jsonstr);

		Init ();
	}
}
