/*
 * Registers itself with UIHideHelperManager for its lifetime and forwards each hide or show
 * request to every HideContext in allControlUIs, unless it has been flagged for removal.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHideHelper : MonoBehaviour
{
	public const float TweenDelta = 0.2f;
	/// <summary>
	/// Set true by the manager when this helper is unregistered, so calls arriving before the
	/// manager prunes it are ignored.
	/// </summary>
	bool needRemove = false;
	public List<HideContext> allControlUIs;
	void Awake()
	{
		UIHideHelperManager.Instance.AddHelper(this);
	}
	void OnDestroy()
	{
        UIHideHelperManager.Instance.RemoveHelper(this);
    }

	public bool NeedRemove
	{
		get
		{
			return needRemove;
		}
		set
		{
			needRemove = value;
		}
	}

	public virtual void Hide()
	{
		if (!NeedRemove)
		{
			foreach (var item in allControlUIs)
			{
				item.Hide();
			}
		}
	}

	public virtual void Show()
	{
		if (!needRemove)
		{
			foreach (var item in allControlUIs)
			{
				item.Show();
			}
		}
	}

	public virtual void QuickShow()
	{
		if (!needRemove)
		{
			foreach (var item in allControlUIs)
			{
				item.QuickShow();
			}
		}
	}

	public virtual void QuickHide()
	{
		if (!needRemove)
		{
			foreach (var item in allControlUIs)
			{
				item.QuickHide();
			}
		}
	}
}
