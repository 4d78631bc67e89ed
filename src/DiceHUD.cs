/*
 * Drives the dice event's HUD entrance. While enabled it subscribes to the Oscillator's per-second
 * event, and on each tick it redraws the countdown, shows or hides the root node along with its
 * theme effect, and refreshes the badge count. Clicking the entrance asks DicePayload to fetch
 * data and open the dice dialog.
 */
using UnityEngine;

public class DiceHUD : MonoBehaviour {
	private const string vfxPath = "Prefab/Dice/";

	public GameObject rootNode;
	public UILabel remainTime;

	private GameObject vfxObj;
	private string vfxName = string.Empty;
	private UILabel _diceExchangeRewardCount;

	void OnEnable()
	{
		// Removing before adding keeps repeated enables from subscribing twice.
		Oscillator.Instance.secondEvent -= OnSecondEvent;
		Oscillator.Instance.secondEvent += OnSecondEvent;
	}

	void OnDisable()
	{
		// It unsubscribes only while the Oscillator reports itself available.
		if (Oscillator.IsAvailable)
			Oscillator.Instance.secondEvent -= OnSecondEvent;
	}

	void Start()
	{
		// The badge is found by child path; if it is absent, the label stays null and
		// UpdateRedPoint does nothing.
		Transform badgeTransform = transform.FindChild("DiceBtn/BadgeBkg/Counter");

		if (badgeTransform)
			_diceExchangeRewardCount = badgeTransform.GetComponent<UILabel>();

		UpdateRedPoint();
	}

	private void UpdateRedPoint()
	{
		if (_diceExchangeRewardCount)
		{
			_diceExchangeRewardCount.text = DicePayload.Instance.TempDiceData.CanExchangeRewardCount.ToString();
            // The badge's parent is hidden when the exchangeable count is 0.
            NGUITools.SetActive(_diceExchangeRewardCount.transform.parent.gameObject, DicePayload.Instance.TempDiceData.CanExchangeRewardCount > 0);
		}
	}

	private void OnSecondEvent(int time)
	{
		UpdateUI();
		UpdateRedPoint();
	}

	private void UpdateUI()
	{
		if(remainTime != null)
		{
			// EndTime minus the server timestamp; after the end this value goes negative.
			int time = DicePayload.Instance.TempDiceData.EndTime - NetServerTime.inst.ServerTimestamp;
			remainTime.text = Utils.FormatTime(time);
		}

		if(DicePayload.Instance.EntranceShow)
        {
			NGUITools.SetActive(rootNode, true);
			
			SetVFX(DicePayload.Instance.Theme);
		}
		else
		{
			if(rootNode.activeInHierarchy)
			{
				NGUITools.SetActive(rootNode, false);
			}
			
			DeleteVFX();
		}
	}

	private void SetVFX(string vfxUsedName)
	{
		// The effect is rebuilt only when the theme name changes, for example
		// "dice_theme_entrance_1" to "_2".
		if (vfxName != vfxUsedName) 
		{
			DeleteVFX ();
			
			vfxName = vfxUsedName;
			// If loading fails, vfxName still holds the new name, so loading is not retried until
			// the theme changes or DeleteVFX clears it.
			vfxObj = AssetManager.Instance.HandyLoad (vfxPath + vfxName, typeof(GameObject)) as GameObject;
			if (vfxObj != null) {
				vfxObj = GameObject.Instantiate (vfxObj)as GameObject;
				vfxObj.transform.parent = rootNode.transform;
				vfxObj.transform.localPosition = Vector3.zero;
				vfxObj.transform.localScale = Vector3.one;
			}
		}
	}
	
	private void DeleteVFX()
	{
		// Clearing the name makes the next SetVFX reload even the same theme.
		vfxName = string.Empty;
		
		if (vfxObj != null) 
		{
			GameObject.Destroy(vfxObj);
			vfxObj = null;
		}
	}
	
	public void OnEntranceClicked()
	{
		DicePayload.Instance.ShowDiceScene();
	}
};
