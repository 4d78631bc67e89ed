/*
 * Base visual for a march on the map. It loads a troop model prefab asynchronously, parents it
 * under this object, and drives its Animator for facing, walking and attacking, with an optional
 * TweenAlpha for fading. Init starts the load once and runs the callback when the model is in
 * place. Subclasses replace CreateModelFromResource to load a different prefab. Dispose clears
 * isLoading, so a load that finishes afterwards is dropped.
 */
using UnityEngine;
using System;
public class MarchView : MonoBehaviour
{
	protected const string ROTATE_DIR_X = "x";

	protected const string ROTATE_DIR_Y = "y";

	/// <summary>
	/// Stays empty until Setup sets it to "attack". Move and Action use it as the name of the
	/// Animator bool.
	/// </summary>
	protected string ACTION_COMMANDER = string.Empty;

	protected Transform _trans;

	protected Animator animator;

	protected TweenAlpha fadeTween;

	protected MarchViewControler.Data data;

	protected bool isLoading;

	public bool isInited
	{
		get;
		private set;
	}

	public void Init(Action callback)
	{
		// isInited is set as soon as the load starts, so a later Init never loads twice. A
		// callback passed while the load is still pending is not run.
		if (!this.isInited)
		{
			this.isLoading = true;
			this.CreateModel(delegate
			{
				this.isLoading = false;
				if (callback != null)
				{
					callback();
				}
			});
			this.isInited = true;
		}
		else if (callback != null && !this.isLoading)
		{
			callback();
		}
	}

	public virtual void CreateModel(Action callback)
	{
		this.CreateModelFromResource(delegate(GameObject go)
		{
			this._trans = base.transform;
			go.transform.parent = base.transform;
			go.transform.localPosition = Vector3.zero;
			// The model is placed at this object's origin at 0.3 scale.
			go.transform.localScale = Vector3.one * 0.3f;
			this.animator = go.GetComponent<Animator>();
			this.fadeTween = go.GetComponent<TweenAlpha>();
			// Only the first renderer found gets the "March" sorting layer and the fixed high
			// order.
			Renderer componentInChildren = go.GetComponentInChildren<Renderer>();
			if (componentInChildren != null)
			{
				componentInChildren.sortingOrder = 29999;
				componentInChildren.sortingLayerName = "March";
			}
			if (callback != null)
			{
				callback();
			}
		});
	}

	public virtual void CreateModelFromResource(Action<GameObject> callback)
	{
		if (callback != null)
		{
			AssetManager.Instance.LoadAsync("Prefab/TroopModels/Scout_Walk", delegate(UnityEngine.Object obj, bool ret)
			{
				// If Dispose cleared isLoading before the asset arrived, no instance is made. The
				// asset is unloaded whether or not the load succeeded.
				if (ret && this.isLoading)
				{
					GameObject arg = UnityEngine.Object.Instantiate(obj as GameObject);
					callback(arg);
				}
				AssetManager.Instance.UnLoadAsset("Prefab/TroopModels/Scout_Walk", null, null);
			}, null);
		}
	}

	public virtual void Show()
	{
		this.FadeIn(Vector3.zero, 0f, true);
	}

	public virtual void Hide()
	{
		this.FadeOut(0f, true);
	}

	public virtual void FadeIn(Vector3 showPosition, float delayTime = 0f, bool isDisplayByLine = true)
	{
		if (this.fadeTween != null)
		{
			this.fadeTween.delay = 0f;
			this.fadeTween.PlayForward();
		}
		else
		{
			// _trans is only assigned in the model load callback, so this path needs the model to
			// have loaded.
			this._trans.gameObject.SetActive(true);
		}
	}

	public virtual void FadeOut(float delayTime = 0f, bool isDisplayByLine = true)
	{
		if (this.fadeTween != null)
		{
			this.fadeTween.delay = 0f;
			this.fadeTween.PlayReverse();
		}
		else
		{
			this._trans.gameObject.SetActive(false);
		}
	}

	public virtual float Setup(MarchViewControler.Data troopData, bool setImd, Action callback = null)
	{
		this.data = troopData;
		this.ACTION_COMMANDER = "attack";
		if (callback != null)
		{
			callback();
		}
		// Runs the callback synchronously before returning a fixed troop length of 1.
		return 1f;
	}

	public virtual void Rotate(Vector3 dir)
	{
		Vector2 vector = MarchViewControler.CalcVector3(dir);
		if (this.animator != null)
		{
			this._trans.gameObject.SetActive(true);
			// Faces right or left by flipping the sign of the x scale while keeping its size. For
			// example, x scale 0.5 with direction x 1 becomes -0.5, and direction x 0 or less
			// gives +0.5.
			this._trans.localScale = new Vector3(Mathf.Abs(this._trans.localScale.x) * ((vector.x <= 0f) ? 1f : -1f), this._trans.localScale.y, this._trans.localScale.z);
			// The direction components are truncated to integers for the Animator's x and y
			// parameters.
			this.animator.SetInteger("x", (int)vector.x);
			this.animator.SetInteger("y", (int)vector.y);
		}
	}

	public virtual void Move()
	{
		this._trans.gameObject.SetActive(true);
		if (this.animator != null)
		{
			// Clearing the action bool returns the Animator from the attack animation to walking.
			this.animator.SetBool(this.ACTION_COMMANDER, false);
		}
	}

	public virtual void EndMove()
	{
		this._trans.gameObject.SetActive(true);
		if (base.gameObject.activeSelf && this.animator != null)
		{
			// Zeroing both direction parameters stops the directional walk animation.
			this.animator.SetInteger("x", 0);
			this.animator.SetInteger("y", 0);
		}
	}

	public virtual void Action(int actionIndex, Vector3 deltaPos, float radius = 1f)
	{
		if (base.gameObject.activeSelf && this.animator != null)
		{
			this.animator.SetBool(this.ACTION_COMMANDER, true);
		}
	}

	public virtual void Dispose()
	{
		this.isLoading = false;
	}
}
