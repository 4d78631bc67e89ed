/*
 * Fallen-knight notice: UpdateUI loads the background texture, fills the title, wave and
 * description labels from localized strings and the knight activity data, and starts per-second
 * updates, which refresh only the current-wave and next-wave labels until the object is destroyed.
 * The help button opens the alliance war dialog on its knight selection.
 */
using UI;
using UnityEngine;


public class WatchtowerFallenKnightNotice : MonoBehaviour {
	#region field inspector
	public UILabel label0;
	public UILabel label1;
	public UILabel label2;
	public UILabel label3;
	public UILabel btnLabel;
	public UITexture backGround;
	#endregion
	private const string bgPath = "Texture/GUI_Textures/watchtower_fallen_knight";

	#region override
	public void UpdateUI()
	{
		BuilderFactory.Instance.HandyBuild (backGround, bgPath, null, false, false, string.Empty);
		label0.text = Utils.XLAT ("watchtower_fallen_knight_title");
		label1.text = string.Format (Utils.XLAT ("watchtower_fallen_knight_current_wave"), ActivityManager.Intance.knightData.GetFallenKnightCurrentWaves ());
		label2.text = string.Format (Utils.XLAT ("watchtower_fallen_knight_next_wave_time"), ActivityManager.Intance.knightData.GetNextWaveAppearTime ());
		label3.text = Utils.XLAT ("watchtower_fallen_knight_description");
		btnLabel.text = Utils.XLAT ("watchtower_fallen_knight_help_button");
		// Any earlier subscription is removed first, so repeated calls keep a single
		// per-second update; it is removed again when this notice is destroyed.
		Oscillator.Instance.secondEvent -= UpdateTime;
		Oscillator.Instance.secondEvent += UpdateTime;
	}
	void OnDestroy()
	{
		// Checked first so teardown does not touch the oscillator once it is unavailable.
		if (Oscillator.IsAvailable)
			Oscillator.Instance.secondEvent -= UpdateTime;
	}
	void UpdateTime(int time)
	{
		// Both labels are rebuilt from the knight data each second with the same formats UpdateUI
		// uses.
		label1.text = string.Format (Utils.XLAT ("watchtower_fallen_knight_current_wave"), ActivityManager.Intance.knightData.GetFallenKnightCurrentWaves ());
		label2.text = string.Format (Utils.XLAT ("watchtower_fallen_knight_next_wave_time"), ActivityManager.Intance.knightData.GetNextWaveAppearTime ());
	}
	#endregion
	#region PRC
	public void OnHelpAlliesBtnClick()
	{
		// Opens the alliance war dialog with the knight selection type preset.
		UIManager.inst.OpenDlg ("Alliance/AllianceWarMainDlg", new AllianceWar_MainDlg.Parameter () {selectType = AllianceWar_MainDlg.Parameter.SelectType.knight}, true, true, true);
	}
	#endregion
}
