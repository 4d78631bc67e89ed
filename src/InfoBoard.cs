/*
 * Runs a banner that reappears on a fixed cycle driven by the per-second oscillator. Every
 * showtime plus hidetime ticks it shows the board and tweens the text width from zero to the
 * printed width, then hides both three seconds after the tween ends. For example, with showtime 10
 * and hidetime 20 it appears every 30 seconds for about 10.
 */
using UnityEngine;
using System.Collections;

public class InfoBoard : MonoBehaviour {

	public UILabel banner;
	public UISprite board;

	public int showtime;
	public int hidetime;

	int boardwidth;

	public bool stop;

	int tick;


	public void Init(string content)
	{
		banner.text = I2.Loc.ScriptLocalization.Get(content);
		boardwidth = (int)banner.printedSize.x;
		// The board is 85 units wider than the printed text.
		board.width = boardwidth + 85;
		OnShiftComplete ();
	}

	void Ticks(int obj)
	{
		if (stop)
			return;

		tick ++;
		// Ticks do not advance while stopped, so the cycle resumes from where it paused.
		if(tick % (hidetime + showtime) == 0)
		{
			banner.gameObject.SetActive (true);
			banner.width =0;
			board.gameObject.SetActive (true);
			Hashtable para = iTween.Hash(
				"from", 0,
				"to", 1,
				"time", showtime - 3 ,
				"onupdate", "Shift",
				"oncomplete", "OnShiftComplete",
				"easetype", "Linear");
			iTween.ValueTo(gameObject, para);
		}
	}

	public void Stop ()
	{
		stop = true;
		iTween.Stop (gameObject);
		banner.gameObject.SetActive (false);
		board.gameObject.SetActive (false);
	}

	public void Resume ()
	{
		if (stop) {
			stop = false;
			OnShiftComplete ();
		}
	}

	void Shift(float value)
	{
		banner.width = (int) (boardwidth *value) ;
	}
	
	void OnShiftComplete()
	{
			StartCoroutine (HideHint ());
	}

	IEnumerator HideHint ()
	{
		yield return new WaitForSeconds (3);
		banner.gameObject.SetActive (false);
		board.gameObject.SetActive (false);
	}

	

	void OnEnable ()
	{
		Oscillator.Instance.secondEvent += Ticks;
	}

	void OnDisable ()
	{
		if(Oscillator.IsAvailable)
			Oscillator.Instance.secondEvent -= Ticks;
	}
}
