/*
 * Shows one active talent as a small icon with a countdown that is refreshed once per second.
 * Setup stores the active-talent id, whose setter also looks up its config record. It then draws
 * the state through FreshSlot and loads the icon from the talent config. OnEnable and OnDisable
 * tie OnSecond to the oscillator's second tick, so FreshSlot runs again every second while the
 * slot is enabled. FreshSlot greys the icon and turns off clicks when the runtime talent or its
 * talent record is missing; otherwise it shows either the active duration, the cooldown or
 * neither. A click passes the stored id to onSkillClick.
 */
using UnityEngine;

[RequireComponent(typeof(UIEventTrigger))]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(UIDragScrollView))]
public class DragonKnightTalentMiniSlot : MonoBehaviour {

	private class Data
	{
		private int _talentActiveId = 0;
		/// <summary>
		/// Setting the id also reloads TalentActiveInfo, so the two always match; until the first
		/// set, TalentActiveInfo is null.
		/// </summary>
		public int TalentActiveId
		{
			get
			{
				return _talentActiveId;
			}
			set
			{
				_talentActiveId = value;
				TalentActiveInfo = ConfigManager.inst.DB_DragonKnightTalentActive.GetItem (_talentActiveId);
			}
		}

		public DragonKnightTalentActiveInfo TalentActiveInfo
		{
			get;
			private set;
		}
	}
	
	[System.Serializable]
	protected class Panel
	{
		public UITexture icon;
		public Transform timerBackground;
		public UILabel activeTime;
		public UILabel cdTime;
		public UIEventTrigger eventTriggle;
	}

	public System.Action<int> onSkillClick;

	[SerializeField]
	private Panel panel;
	
	private Data _data = new Data();
	public void OnEnable()
	{
		// Removing the handler before adding it keeps a single subscription even if OnEnable runs
		// twice without an OnDisable in between.
		Oscillator.Instance.secondEvent -= OnSecond;
		Oscillator.Instance.secondEvent += OnSecond;
	}
	public void OnDisable()
	{
		// The handler is removed only while the oscillator reports that it is available.
		if(Oscillator.IsAvailable)
		{
			Oscillator.Instance.secondEvent -= OnSecond;
		}
	}

	public void Setup(int talentInternalId)
	{
		_data.TalentActiveId = talentInternalId;
		FreshSlot ();
		DragonKnightTalentInfo info = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo (_data.TalentActiveInfo.talentId);

		if(info != null)
		{
			BuilderFactory.Instance.HandyBuild(panel.icon, info.imagePath, null, true, false);
		}
	}

	public void FreshSlot()
	{
		// With id 0 nothing is touched, and the slot keeps whatever it showed before.
		if (_data.TalentActiveId != 0) {
			DB.DragonKnightData dragonKnightData = DB.DBManager.inst.DB_DragonKnight.GetDragonKnightData (0L);
			if (dragonKnightData != null) {
				DB.DragonKnightActiveTalent.Talent talent = dragonKnightData.activeTalents.GetTalent (_data.TalentActiveInfo.talentId);
				DB.DragonKnightTalentData talentData = DB.DBManager.inst.DB_DragonKnightTalent.Get (_data.TalentActiveInfo.talentId);

				if (talent != null && talentData != null) {
					panel.eventTriggle.enabled = true;
					GreyUtility.Normal (panel.icon.gameObject);
					if (talent != null) {
						// A nonzero JobId means the talent is running: the active label shows the
						// job's remaining time and the cooldown label is hidden.
						if (talent.JobId != 0l) {
							panel.activeTime.gameObject.SetActive (true);
							panel.cdTime.gameObject.SetActive (false);
							JobHandle job = JobManager.Instance.GetJob (talent.JobId);
							panel.activeTime.text = Utils.FormatTime (job.LeftTime (), false, false);
						} else {
							panel.activeTime.gameObject.SetActive (false);

							// Otherwise ActiveTime is compared to server time. For example,
							// ActiveTime 1000 against server time 940 shows 60 seconds of
							// cooldown; at or past ActiveTime both labels are hidden.
							if (talent.ActiveTime > NetServerTime.inst.ServerTimestamp) {
								panel.cdTime.gameObject.SetActive (true);
								panel.cdTime.text = Utils.FormatTime ((int)(talent.ActiveTime - NetServerTime.inst.ServerTimestamp), false, false);
							} else {
								panel.cdTime.gameObject.SetActive (false);
							}
						}
					} else {
						panel.activeTime.gameObject.SetActive (false);
						panel.cdTime.gameObject.SetActive (false);
					}
				} else {
					panel.eventTriggle.enabled = false;
					panel.activeTime.gameObject.SetActive (false);
					panel.cdTime.gameObject.SetActive (false);
					GreyUtility.Grey (panel.icon.gameObject);
				}

				// The shared timer backdrop is shown only while one of the two labels is on.
				panel.timerBackground.gameObject.SetActive (panel.activeTime.gameObject.activeSelf || panel.cdTime.gameObject.activeSelf);
			}
		}
	}

	public void OnSkillClick()
	{
		if (onSkillClick != null) {
			onSkillClick (_data.TalentActiveId);
		}
	}

	public void OnSecond(int serverTime)
	{
		FreshSlot ();
	}
	
	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset. It fills the panel
	/// references from fixed child paths under TimerPanel, so renaming those children makes Find
	/// return null here.
	/// </summary>
	public void Reset() {
		
		GameObject go = transform.Find ("TimerPanel/Icon").gameObject;
		panel.icon = go.GetComponent<UITexture>();
		
		go = transform.Find ("TimerPanel/TimeBg").gameObject;
		panel.timerBackground = go.transform;
		
		go = transform.Find ("TimerPanel/ActiveTime").gameObject;
		panel.activeTime = go.GetComponent<UILabel>();
		
		go = transform.Find ("TimerPanel/CoolDownTime").gameObject;
		panel.cdTime = go.GetComponent<UILabel>();

		panel.eventTriggle = GetComponent<UIEventTrigger>();
	}

}
