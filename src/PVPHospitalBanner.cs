/*
 * Shows an alliance hospital's name, state and healing troop count, plus a progress bar and
 * countdown while the player has a healing job there. UpdateUI records the job id from the
 * hospital data, and Update polls JobManager every frame with it, hiding the bar when the id is
 * zero or no job is returned.
 */
using UnityEngine;
using DB;

public class PVPHospitalBanner : SpriteBanner
{
	public TextMesh m_Status;
	public TextMesh m_Timer;
	public TextMesh m_Healing;
	public UISpriteMeshProgressBar m_Progress;

	private long m_JobID;

	public override void UpdateUI(TileData tile)
	{
		base.UpdateUI (tile);
		
		var nameText = string.Empty;
		var statusText = string.Empty;
		
		// The acronym comes from the tile's alliance id rather than from the hospital data, so it
		// appears even when hospital data is absent.
		AllianceData data = DBManager.inst.DB_Alliance.Get (tile.AllianceID);
		
		if (data != null)
		{
			nameText += string.Format("({0})", data.allianceAcronym);
		}

		var hospitalData = tile.HospitalData;

		if(hospitalData != null)
		{
			var staticInfo = ConfigManager.inst.DB_AllianceBuildings.Get(hospitalData.ConfigId);
			nameText += string.IsNullOrEmpty(hospitalData.Name) ? staticInfo.LocalName : hospitalData.Name;
			statusText = string.Format("({0})", GetStateString(hospitalData));

			m_JobID = hospitalData.MyJobId;

			m_Healing.text = string.Format("{0} {1}", Utils.XLAT("alliance_hospital_status_healing"), hospitalData.GetMyHealingTroopCount());
		}

		m_Progress.gameObject.SetActive (m_JobID != 0);

		Name = nameText;
		m_Status.text = statusText;
	}

	void Update()
	{
		if (m_JobID == 0) {
			m_Progress.gameObject.SetActive(false);

			return;
		}

		var job = JobManager.Instance.GetJob (m_JobID);

		if (!job) {
			m_Progress.gameObject.SetActive(false);

			return;
		}

		if (!job.IsFinished()) {
			var duration = job.Duration();
			var leftTime = job.LeftTime();
			var elapsedTime = duration - leftTime;
			// Example: duration 100 with 25 left gives elapsed 75 and progress 0.75.
			var progress = (float)elapsedTime / (float)duration;

			m_Progress.SetProgress(progress);
			m_Timer.text = Utils.FormatTime(leftTime, false, false);
		} else {
			m_Progress.SetProgress(1f);
			m_Timer.text = Utils.FormatTime(0, false, false);
		}
	}
	
	private static string GetStateString(AllianceHospitalData hospitalData)
	{
		switch (hospitalData.CurrentState)
		{
		case AllianceHospitalData.State.UNCOMPLETE:
			return Utils.XLAT("alliance_fort_status_unfinished");
		case AllianceHospitalData.State.BUILDING:
			return Utils.XLAT("alliance_fort_status_under_construction");
		case AllianceHospitalData.State.COMPLETE:
			// A complete hospital reads as inactive with no injured members and active otherwise,
			// while FREEZE always reads as inactive.
			if(hospitalData.GetInjuredMemberCount() <= 0)
				return Utils.XLAT("alliance_hospital_inactive_status");

			return Utils.XLAT("alliance_hospital_active_status");
		case AllianceHospitalData.State.FREEZE:
			return Utils.XLAT("alliance_hospital_inactive_status");
		default:
			return string.Empty;
		}
	}
}
