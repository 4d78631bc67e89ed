/*
 * Hides and restores one UI object, ctrlGameObject, by sliding it moveY units along local Y, by
 * fading it to alpha 0 and switching off its buttons, animators and meshes, or by both slide and
 * fade, with animated (Hide, Show) and instant (QuickHide, QuickShow) variants. The first Hide
 * captures the shown position and alpha, and Show and the quick methods restore or offset from
 * those saved values. Show, QuickShow and QuickHide do nothing until Hide has run once. If the
 * object is inactive when first moved, capturing the position waits for a HiddenObjectPosSaver
 * callback. Sprite objects are also driven through a SpriteRenderColorTweener.
 */
using System;
using UnityEngine;

[System.Serializable]
public class HideContext
{
	public HideMode hideMode = HideMode.move;
	public CtrlType ctrlType = CtrlType.gameObject;
	public UnityEngine.GameObject ctrlGameObject;
	public float moveY = 0;
	/// <summary>
	/// Set once the shown local position is stored in originalPosition; until then Show and both
	/// quick methods skip position changes.
	/// </summary>
	bool originalPosInited = false;
	bool originalAlphaInited = false;
	/// <summary>
	/// True between a hide and the next show; OnCtrlObjectStart reads it to decide whether to apply
	/// the offset late.
	/// </summary>
	bool hidden = false;
	/// <summary>
	/// Set only by Hide and never cleared; Show, QuickShow and QuickHide return early until it is
	/// true.
	/// </summary>
	bool hideOnce = false;
	/// <summary>
	/// Alpha read at the start of the first fade-out, restored by Show and QuickShow.
	/// </summary>
	float originalAlpha = 1;  
	Vector3 originalPosition = Vector3.zero;

	/// <summary>
	/// Covers obj and all descendants, inactive ones included. Hiding stops, clears and then
	/// deactivates each system; showing activates the object before Play, since a system on an
	/// inactive object does not play.
	/// </summary>
	void ShowParticleEffect(GameObject obj, bool show)
	{
		ParticleSystem[] particles = obj.GetComponentsInChildren<ParticleSystem>(true);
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
	/// Searches obj and every descendant, inactive ones included, so buttons under currently
	/// inactive children are switched too.
	/// </summary>
	protected void EnableWidgets(GameObject obj, bool enable)
	{
		UIButton[] buttons = obj.GetComponentsInChildren<UIButton>(true);
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].enabled = enable;
		}
	}

	protected void EnableAnimator(GameObject obj, bool enable)
	{
		Animator[] animators = obj.GetComponentsInChildren<Animator>(true);
		for (int i = 0; i < animators.Length; i++)
		{
			animators[i].enabled = enable;
		}
	}

	/// <summary>
	/// Both plain and skinned mesh renderers are toggled, including those under inactive children.
	/// </summary>
	protected void EnableMesh(GameObject obj, bool enable)
	{
		MeshRenderer[] meshRenders = obj.GetComponentsInChildren<MeshRenderer>(true);
		for (int i = 0; i < meshRenders.Length; i++)
		{
			meshRenders[i].enabled = enable;
		}

		SkinnedMeshRenderer[] skinMeshRenderers = obj.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		for (int i = 0; i < skinMeshRenderers.Length; i++)
		{
			skinMeshRenderers[i].enabled = enable;
		}
	}

	/// <summary>
	/// Registered on HiddenObjectPosSaver when the object was inactive at its first move. It
	/// captures the position once, then, if the object is still hidden, applies the offset directly
	/// without a tween. Example: captured y 30 with moveY -200 gives y -170.
	/// </summary>
	void OnCtrlObjectStart()
	{
		if (!originalPosInited)
		{
			originalPosition = ctrlGameObject.transform.localPosition;
			originalPosInited = true;
		}
		if (hidden)
		{
			Vector3 targetPos = originalPosition + new Vector3(0, moveY, 0);
			ctrlGameObject.transform.localPosition = targetPos;
		}
	}

	/// <summary>
	/// Tweens over deltaTime seconds when active, sets the position at once when inactive. An
	/// inactive object with no captured position gets a saver component instead and targetPos is
	/// not applied here; OnCtrlObjectStart applies the offset later. On the active path the tween
	/// starts from the current position, so its value at that moment is stored as the original
	/// position.
	/// </summary>
	void TweenGameObjectPos(Vector3 targetPos,float deltaTime)
	{
		if (!ctrlGameObject.activeInHierarchy)
		{
			if (!originalPosInited)
			{
				HiddenObjectPosSaver saver = ctrlGameObject.AddComponent<HiddenObjectPosSaver>();
				saver.startCallback += OnCtrlObjectStart;
			}
			else
			{
				ctrlGameObject.transform.localPosition = targetPos;
			}
		}
		else
		{
			if (!originalPosInited)
			{
				originalPosition = TweenPosition.Begin(ctrlGameObject, deltaTime, targetPos, false).value;
				originalPosInited = true;
			}
			else
			{
				TweenPosition.Begin(ctrlGameObject, deltaTime, targetPos, false);
			}
		}
	}

	void SetGameObjectPos(Vector3 targetPos)
	{
		ctrlGameObject.transform.localPosition = targetPos;
	}

	public void Hide()
	{
		if (!ctrlGameObject)
		{
			return;
		}
		// Both flags are set before any effect runs, so later Show calls know a Hide happened.
		hidden = true;
		hideOnce = true;
		ShowParticleEffect(ctrlGameObject, false);
		if (ctrlType == CtrlType.spriteRender)
		{
			var tweener = ctrlGameObject.GetComponent<SpriteRenderColorTweener>();
			if (tweener == null)
			{
				tweener = ctrlGameObject.AddComponent<SpriteRenderColorTweener>();
			}
			tweener.Hide();
		}
		// The offset is taken from the current local position, not originalPosition, so the object
		// is expected to be at its shown position. Example: y 40 with moveY -150 targets y -110.
		if (hideMode == HideMode.move)
		{
			Vector3 originalPos = ctrlGameObject.transform.localPosition;
			Vector3 targetPos = originalPos + new Vector3(0, moveY, 0);
			TweenGameObjectPos(targetPos, 0.2f);
		}
		else if (hideMode == HideMode.alpha)
		{
			// Only the first fade-out records the starting alpha; a later one could read an
			// already lowered alpha.
			if (!originalAlphaInited)
			{
				originalAlpha = TweenAlphaGameObject(ctrlGameObject, 0);
				originalAlphaInited = true;
			}
			else
			{
				TweenAlphaGameObject(ctrlGameObject, 0);
			}
			// Alpha mode also switches off buttons, animators and mesh renderers; the all mode
			// below leaves them on.
			EnableWidgets(ctrlGameObject, false);
			EnableAnimator(ctrlGameObject, false);
			EnableMesh(ctrlGameObject, false);
		}
		else if (hideMode == HideMode.all)
		{
			Vector3 originalPos = ctrlGameObject.transform.localPosition;
			Vector3 targetPos = originalPos + new Vector3(0, moveY, 0);
			TweenGameObjectPos(targetPos, 0.2f);
			if (!originalAlphaInited)
			{
				originalAlpha = TweenAlphaGameObject(ctrlGameObject, 0);
				originalAlphaInited = true;
			}
			else
			{
				TweenAlphaGameObject(ctrlGameObject, 0);
			}
		}
	}

	/// <summary>
	/// Clears hidden before the null and hideOnce checks, so a pending OnCtrlObjectStart does not
	/// apply the offset even when Show returns early.
	/// </summary>
	public void Show()
	{
		hidden = false;
		if (!ctrlGameObject)
		{
			return;
		}
		if (!hideOnce)
		{
			return;
		}
		ShowParticleEffect(ctrlGameObject, true);
		if (ctrlType == CtrlType.spriteRender)
		{
			var tweener = ctrlGameObject.GetComponent<SpriteRenderColorTweener>();
			if (tweener == null)
			{
				tweener = ctrlGameObject.AddComponent<SpriteRenderColorTweener>();
			}
			tweener.Show();
		}
		if (hideMode == HideMode.move)
		{
			// Without a captured position there is nothing to return to, so the move is skipped.
			if (originalPosInited)
			{
				TweenGameObjectPos(originalPosition, 0.2f);
			}
		}
		else if (hideMode == HideMode.alpha)
		{
			if (originalAlphaInited)
			{
				TweenAlphaGameObject(ctrlGameObject, originalAlpha);
				EnableWidgets(ctrlGameObject, true);
				EnableAnimator(ctrlGameObject, true);
				EnableMesh(ctrlGameObject, true);
			}
		}
		else if (hideMode == HideMode.all)
		{
			if (originalPosInited)
			{
				TweenGameObjectPos(originalPosition, 0.2f);
			}
			if (originalAlphaInited)
			{
				TweenAlphaGameObject(ctrlGameObject, originalAlpha);
			}
		}
	}

	/// <summary>
	/// Same branches as Show but instant: position is set directly, alpha through zero-length
	/// tweens, and the sprite tweener uses Back.
	/// </summary>
	public void QuickShow()
	{
		hidden = false;
		if (!ctrlGameObject)
		{
			return;
		}
		if (!hideOnce)
		{
			return;
		}
		ShowParticleEffect(ctrlGameObject, true);
		if (ctrlType == CtrlType.spriteRender)
		{
			var tweener = ctrlGameObject.GetComponent<SpriteRenderColorTweener>();
			if (tweener == null)
			{
				tweener = ctrlGameObject.AddComponent<SpriteRenderColorTweener>();
			}
			tweener.Back();
		}
		if (hideMode == HideMode.move)
		{
			if (originalPosInited)
			{
				SetGameObjectPos(originalPosition);
			}
		}
		else if (hideMode == HideMode.alpha)
		{
			if (originalAlphaInited)
			{
				SetGameObjectAlpha(ctrlGameObject, originalAlpha);
				EnableWidgets(ctrlGameObject, true);
				EnableAnimator(ctrlGameObject, true);
				EnableMesh(ctrlGameObject, true);
			}
		}
		else if (hideMode == HideMode.all)
		{
			if (originalPosInited)
			{
				SetGameObjectPos(originalPosition);
			}
			if (originalAlphaInited)
			{
				SetGameObjectAlpha(ctrlGameObject, originalAlpha);
			}
		}
	}

	/// <summary>
	/// Instant counterpart of Hide, but it acts only after a Hide has run and offsets from the
	/// saved originalPosition rather than the current position.
	/// </summary>
	public void QuickHide()
	{
		hidden = true;
		if (!ctrlGameObject)
		{
			return;
		}
		if (!hideOnce)
		{
			return;
		}
		ShowParticleEffect(ctrlGameObject, false);
		if (ctrlType == CtrlType.spriteRender)
		{
			var tweener = ctrlGameObject.GetComponent<SpriteRenderColorTweener>();
			if (tweener == null)
			{
				tweener = ctrlGameObject.AddComponent<SpriteRenderColorTweener>();
			}
			tweener.QuickHide();
		}

		if (hideMode == HideMode.move)
		{
			if (originalPosInited)
			{
				Vector3 targetPos = originalPosition + new Vector3(0, moveY, 0);
				SetGameObjectPos(targetPos);
			}
		}
		else if (hideMode == HideMode.alpha)
		{
			if (originalAlphaInited)
			{
				SetGameObjectAlpha(ctrlGameObject, 0);
				EnableWidgets(ctrlGameObject, false);
				EnableAnimator(ctrlGameObject, false);
				EnableMesh(ctrlGameObject, false);
			}
		}
		else if (hideMode == HideMode.all)
		{
			if (originalPosInited)
			{
				Vector3 targetPos = originalPosition + new Vector3(0, moveY, 0);
				SetGameObjectPos(targetPos);
			}
			if (originalAlphaInited)
			{
				SetGameObjectAlpha(ctrlGameObject, 0);
			}
		}
	}

	/// <summary>
	/// Uses zero-duration tweens, so alpha changes at once on ctrlGameObject and its direct
	/// children; deeper descendants are not reached by this loop.
	/// </summary>
	void SetGameObjectAlpha(GameObject obj, float alpha)
	{
		TweenAlpha.Begin(ctrlGameObject, 0, alpha, 0);
		int objCount = ctrlGameObject.transform.childCount;
		for (int i = 0; i < objCount; i++)
		{
			TweenAlpha.Begin(ctrlGameObject.transform.GetChild(i).gameObject, 0, alpha, 0);
		}
	}

	/// <summary>
	/// Starts 0.2-second fades on ctrlGameObject and its direct children and returns
	/// ctrlGameObject's alpha when its tween starts, which Hide stores as originalAlpha. Children's
	/// own starting alphas are not kept, so Show fades them all back to that one value.
	/// </summary>
	float TweenAlphaGameObject(GameObject obj, float alpha)
	{
		float originalAlpha = TweenAlpha.Begin(ctrlGameObject, 0.2f, alpha, 0).value;
		int objCount = ctrlGameObject.transform.childCount;
		for (int i = 0; i < objCount; i++)
		{
			TweenAlpha.Begin(ctrlGameObject.transform.GetChild(i).gameObject, 0.2f, alpha, 0);
		}
		return originalAlpha;
	}
}
