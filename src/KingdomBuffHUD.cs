/*
 * Shows the active buffs from KingdomBuffPayload on the HUD one at a time, fading each icon in and
 * showing the time left on it. The Oscillator's three-second event moves to the next buff in the
 * list and starts a new fade. The one-second event sets whether the HUD is visible and refreshes
 * the countdown for the buff in _buffData. Tapping the icon asks the server for fresh buff data
 * and opens the popup only if that request succeeds.
 */
using System.Collections;
using UnityEngine;
using UI;
using E_KingdomBuffType = KingdomBuffPayload.KingdomBuffType;
using KingdomBuffData = KingdomBuffPayload.KingdomBuffData;

/// <summary>
/// 王国buff HUD.
/// </summary>
public class KingdomBuffHUD : MonoBehaviour {

	/// <summary>
	/// Hidden each second unless a buff exists and no dialog is open; a fade only starts while this
	/// is active in the hierarchy.
	/// </summary>
	public GameObject rootNode = null;
	public UITexture buffTexture = null;
	public UILabel buffFinishedTime = null;

	private const string VFX_PATH = "Prefab/VFX/";
	private const string VFX_USED_NAME = "fx_kingdom_buff";

	private GameObject _vfxObj = null;
	private string _vfxName = string.Empty;

	/// <summary>
	/// Position in the payload's buff list of the buff being shown; it wraps to 0 when it reaches
	/// the list count.
	/// </summary>
	private int _curTextureIndex = 0;
	/// <summary>
	/// Becomes true after the first fade ends, so each later fade first drops alpha to 0 before it
	/// swaps the image.
	/// </summary>
	private bool _buffTextureSet = false;
	/// <summary>
	/// Buff whose countdown the per-second tick refreshes; it is set when a fade begins.
	/// </summary>
	private KingdomBuffData _buffData = null;

	public void OnBuffTextureClicked() {
		KingdomBuffPayload.Instance.RequestServerData((ret, data) => {
			if (ret) {
				UIManager.inst.OpenPopup("KingdomBuff/KingdomBuffPopup", null);
			}
		});
	}

	private void OnEnable() {
		// Removing each handler before adding it keeps repeated enables from subscribing the same
		// handler twice.
		Oscillator.Instance.threeSecondEvent -= OnThreeSecondEvent;
		Oscillator.Instance.threeSecondEvent += OnThreeSecondEvent;
        Oscillator.Instance.secondEvent -= OnSecondEvent;
        Oscillator.Instance.secondEvent += OnSecondEvent;

        UpdateUI();
    }

    private void OnDestroy() {
        if (Oscillator.IsAvailable) {
            Oscillator.Instance.threeSecondEvent -= OnThreeSecondEvent;
            Oscillator.Instance.secondEvent -= OnSecondEvent;
        }
    }

    private void OnThreeSecondEvent() {
		_curTextureIndex++;
		UpdateUI();
    }

    private void OnSecondEvent(int time) {
		// HasBuff reads the raw list without pruning it, so expired entries can keep the HUD
		// visible until the list getter next runs.
		NGUITools.SetActive(rootNode, KingdomBuffPayload.Instance.HasBuff && (UIManager.inst.dialogStackCount <= 0));
		if (!KingdomBuffPayload.Instance.HasBuff) {
			DeleteVFX();
		}

		if (_buffData != null) {
			// Time left is finishedTime minus the current server timestamp; it goes negative once
			// the buff has expired.
			buffFinishedTime.text = Utils.FormatTime (_buffData.finishedTime - NetServerTime.inst.ServerTimestamp, true, false);
		}
    }

    private void UpdateUI() {
		// Reading KingdomBuffDataList prunes expired entries, so the count can shrink; for
		// example, index 3 with 3 buffs left wraps to 0.
		if (_curTextureIndex >= KingdomBuffPayload.Instance.KingdomBuffDataList.Count) {
			_curTextureIndex = 0;
		}

		// An empty list also fails this check, because index 0 is not less than 0, so nothing new
		// is shown.
		if (_curTextureIndex < KingdomBuffPayload.Instance.KingdomBuffDataList.Count) {
			lock (KingdomBuffPayload.Instance.KingdomBuffDataList) {
				// Coroutines need an active object, so while the root is hidden this cycle is
				// skipped and the index still moves on.
				if (rootNode.activeInHierarchy) {
					StartCoroutine(FadeBuffTexture(KingdomBuffPayload.Instance.KingdomBuffDataList[_curTextureIndex]));
				}
			}
		}
    }

	/// <summary>
	/// Waits one frame, hides the old icon if one was shown, loads the new image by buff type,
	/// records the buff and its countdown, then fades the icon in.
	/// </summary>
	private IEnumerator FadeBuffTexture (KingdomBuffData buffData) {
		yield return null;
		if (buffData != null) {
			if (_buffTextureSet) {
				buffTexture.alpha = 0f;
				yield return null;
			}

			// Kingdom buffs get their image from the kingdom buff config only when the benefit id
			// is valid; alliance buffs use the TempleSkillInfo stored in buff. In any other case
			// the previous image stays.
			switch (buffData.buffType) {
			case E_KingdomBuffType.KINGDOM:
				KingdomBuffInfo buffInfo = ConfigManager.inst.DB_KingdomBuff.Get (buffData.buffId);
				if (buffInfo != null && buffInfo.benefitId > 0 && ConfigManager.inst.DB_Properties.Contains(buffInfo.benefitId)) {
					BuilderFactory.Instance.HandyBuild (buffTexture, buffInfo.ImagePath);
				}
				break;
			case E_KingdomBuffType.ALLIANCE:
				if (buffData.buff is TempleSkillInfo) {
					var templeSkillInfo = buffData.buff as TempleSkillInfo;
					if (templeSkillInfo != null) {
						BuilderFactory.Instance.HandyBuild (buffTexture, templeSkillInfo.IconPath);
					}
				}
				break;
			}

			_buffData = buffData;
			buffFinishedTime.text = Utils.FormatTime (_buffData.finishedTime - NetServerTime.inst.ServerTimestamp, true, false);

			// Adds 0.015 per frame, so a fade from 0 to 1 takes about 67 frames.
			while (buffTexture.alpha <= 1f) {
				buffTexture.alpha += 0.015f;
				yield return null;
			}

			// Pins alpha at exactly 1 after the stepwise fade.
			buffTexture.alpha = 1f;
			_buffTextureSet = true;
		}
    }

	/// <summary>
	/// Loads and instantiates the effect only when it isn't already the one in use, so repeated
	/// calls keep one instance, parented under rootNode at zero offset and unit scale.
	/// </summary>
	private void SetVFX() {
		if (_vfxName != VFX_USED_NAME) {
			DeleteVFX();
			_vfxName = VFX_USED_NAME;
			_vfxObj = AssetManager.Instance.HandyLoad(VFX_PATH + _vfxName, typeof(GameObject)) as GameObject;
			if (_vfxObj != null) {
				_vfxObj = GameObject.Instantiate(_vfxObj) as GameObject;
				_vfxObj.transform.parent = rootNode.transform;
				_vfxObj.transform.localPosition = Vector3.zero;
				_vfxObj.transform.localScale = Vector3.one;
			}
		}
	}

	private void DeleteVFX() {
		// Clearing the name lets the next SetVFX load the effect again.
		_vfxName = string.Empty;
		if (_vfxObj != null) {
			GameObject.Destroy(_vfxObj);
			_vfxObj = null;
		}
	}
}
