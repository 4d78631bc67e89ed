// Stand-in for the NGUI interface kit: UIDragScrollView, which hands the touches on its object to a scroll view.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	/// <summary>The scroll view to drag; the nearest one above the object when unset.</summary>
	public UIScrollView scrollView;

	void OnEnable()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (scrollView != null && enabled && NGUITools.GetActive(gameObject)) scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && enabled && NGUITools.GetActive(gameObject)) scrollView.Drag(delta);
	}
}
