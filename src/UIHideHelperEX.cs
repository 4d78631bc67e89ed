/*
 * Hides this object itself rather than a list of contexts: it can offset it by deltaY along local
 * Y, fade it and its direct children to alpha 0 while switching off buttons, animators, meshes and
 * particles, and drive an optional SpriteRenderColorTweener. The shown position is captured in
 * Start and the alpha on the first fade-out. Show and the quick methods do nothing until Hide has
 * run once. A Hide that arrives before Start is applied instantly when Start runs.
 */
using UnityEngine;

public class UIHideHelperEX : UIHideHelper
{
	public float deltaY = 200;
	public new const float TweenDelta = 0.2f;
	public bool needAlpha = false;
	public bool needPos = true;
	public bool hasSpriteRender = false;
	bool hideOnce = false;
	bool isHidden = false;
	bool originalPosInited = false;
	bool originalAlphaInited = false;
	Vector3 originalPos = Vector3.one;
	float originalAlpha = 1;
	SpriteRenderColorTweener tweener;

	void Awake()
	{
		UIHideHelperManager.Instance.AddHelper(this);
	}

	void OnDestroy()
	{
		UIHideHelperManager.Instance.RemoveHelper(this);
	}

	void Start()
	{
		originalPos = gameObject.transform.localPosition;
		// X values above 80000 are reduced by 100000 before being saved; for example 100050 is
		// stored as 50.
		if (originalPos.x > 80000)
			originalPos.x = originalPos.x - 100000;
		originalPosInited = true;

		// Without hasSpriteRender, tweener stays null and every sprite call below is skipped.
		if (hasSpriteRender)
		{
			tweener = gameObject.AddComponent<SpriteRenderColorTweener>();
		}

		// Applies a hide that arrived before Start, instantly and without tweens.
		if (isHidden)
		{
			if (needPos)
			{
				Vector3 targetPos = originalPos + new Vector3(0, deltaY, 0);
				SetGameObjectPos(targetPos);
			}
			if (needAlpha)
			{
				ShowParticleEffect(false);
				EnableButtons(false);
				EnableAnimator(false);
				EnableMesh(false);
				if (tweener)
				{
					tweener.QuickHide();
				}
			}
		}

	}


	/// <summary>
	/// Moves only once Start has captured the position; the target is always originalPos plus
	/// deltaY, so repeated calls do not stack offsets.
	/// </summary>
	public override void Hide()
	{

		hideOnce = true;
		isHidden = true;
		if (needPos)
		{
			if (originalPosInited)
			{
				Vector3 targetPos = originalPos + new Vector3(0, deltaY, 0);
				TweenGameObjectPos(targetPos);
			}
		}
		if (needAlpha)
		{
			// Only the first fade-out records the starting alpha.
			if (originalAlphaInited)
			{
				TweenAlphaGameObject(0f);
			}
			else
			{
				originalAlphaInited = true;
				originalAlpha = TweenAlphaGameObject(0f);
			}
			EnableButtons(false);
			EnableAnimator(false);
			EnableMesh(false);
			ShowParticleEffect(false);
			if (hasSpriteRender)
			{
				if (tweener)
				{
					tweener.Hide();
				}
			}
		}
	}

	public override void Show()
	{
		// Cleared even when returning early, so a later Start does not hide the object.
		isHidden = false;
		if (!hideOnce)
		{
			return;
		}
		if (needPos)
		{
			if (originalPosInited)
			{
				TweenGameObjectPos(originalPos);
			}
		}
		if (needAlpha)
		{
			if (originalAlphaInited)
			{
				TweenAlphaGameObject(originalAlpha);
			}
			EnableButtons(true);
			EnableMesh(true);
			EnableAnimator(true);
			ShowParticleEffect(true);
			if (hasSpriteRender)
			{
				if (tweener)
				{
					tweener.Show();
				}
			}
		}
	}

	public override void QuickShow()
	{
		isHidden = false;
		if (!hideOnce)
		{
			return;
		}
		if (needPos)
		{
			if (originalPosInited)
			{
				SetGameObjectPos(originalPos);
			}
		}
		if (needAlpha)
		{
			if (originalAlphaInited)
			{
				SetGameObjectAlpha(originalAlpha);
			}
			EnableButtons(true);
			EnableMesh(true);
			EnableAnimator(true);
			ShowParticleEffect(true);
			if (hasSpriteRender)
			{
				if (tweener)
				{
					tweener.Back();
				}
			}
		}
	}

	public override void QuickHide()
	{
		isHidden = true;
		if (!hideOnce)
		{
			return;
		}
		if (needPos)
		{
			if (originalPosInited)
			{
				Vector3 targetPos = originalPos + new Vector3(0, deltaY, 0);
				SetGameObjectPos(targetPos);
			}
		}
		if (needAlpha)
		{
			if (originalAlphaInited)
			{
				SetGameObjectAlpha(0f);
			}
			EnableButtons(false);
			EnableMesh(false);
			EnableAnimator(false);
			ShowParticleEffect(false);
			if (hasSpriteRender)
			{
				if (tweener)
				{
					tweener.QuickHide();
				}
			}
		}
	}

	/// <summary>
	/// While active, the position tweens over TweenDelta seconds. While inactive it is set directly
	/// and any UIWidget's top and bottom anchors are shifted by the same Y distance, truncated to
	/// int; e.g. moving from y 0 to 200 adds 200 to both anchors.
	/// </summary>
	private void TweenGameObjectPos(Vector3 targetPos)
	{
		if (gameObject.activeInHierarchy)
		{
			TweenPosition.Begin(gameObject, TweenDelta, targetPos, false);
		}
		else
		{
			// This local deltaY hides the field and holds the distance still to move.
			float deltaY = targetPos.y - this.transform.localPosition.y;
			SetGameObjectPos(targetPos);

			UIWidget widget = gameObject.GetComponent<UIWidget>();
			if (widget)
			{
				widget.bottomAnchor.absolute += (int)deltaY;
				widget.topAnchor.absolute += (int)deltaY;
				widget.UpdateAnchors();
			}
		}
	}
	private void SetGameObjectPos(Vector3 targetPos)
	{
		transform.localPosition = targetPos;
	}


	/// <summary>
	/// Zero-duration tweens set alpha at once on this object and its direct children only.
	/// </summary>
	private void SetGameObjectAlpha(float alpha)
	{
		TweenAlpha.Begin(gameObject, 0f, alpha, 0f);

		int objCount = transform.childCount;
		for (int i = 0; i < objCount; i++)
		{
			TweenAlpha.Begin(transform.GetChild(i).gameObject, 0f, alpha, 0f);
		}
	}

	/// <summary>
	/// Returns this object's alpha when its fade starts, which Hide keeps as originalAlpha;
	/// children fade to the same target but their starting alphas are not kept.
	/// </summary>
	private float TweenAlphaGameObject(float alpha)
	{
		float origAlpha = TweenAlpha.Begin(gameObject, TweenDelta, alpha, 0).value;

		int objCount = transform.childCount;
		for (int i = 0; i < objCount; i++)
		{
			TweenAlpha.Begin(transform.GetChild(i).gameObject, TweenDelta, alpha, 0);
		}
		return origAlpha;
	}

	/// <summary>
	/// Hiding stops, clears and then deactivates each system; showing reactivates before Play.
	/// </summary>
	private void ShowParticleEffect(bool show)
	{
		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < particles.Length; i++)
		{
			if (show)
			{
				particles[i].gameObject.SetActive(true);
				particles[i].Play();
			}
			else
			{
				particles[i].Stop();
				particles[i].Clear();
				particles[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Buttons, animators and renderers are searched on this object and all descendants, inactive
	/// ones included.
	/// </summary>
	private void EnableButtons(bool enable)
	{
		UIButton[] buttons = GetComponentsInChildren<UIButton>(true);
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].enabled = enable;
		}
	}

	protected void EnableAnimator(bool enable)
	{
		Animator[] animators = GetComponentsInChildren<Animator>(true);
		for (int i = 0; i < animators.Length; i++)
		{
			animators[i].enabled = enable;
		}
	}

	protected void EnableMesh(bool enable)
	{
		MeshRenderer[] meshRenders = GetComponentsInChildren<MeshRenderer>(true);
		for (int i = 0; i < meshRenders.Length; i++)
		{
			meshRenders[i].enabled = enable;
		}

		SkinnedMeshRenderer[] skinMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>(true);
		for (int i = 0; i < skinMeshRenderers.Length; i++)
		{
			skinMeshRenderers[i].enabled = enable;
		}
	}
}
