// Stand-in for the NGUI interface kit: UICenterOnChild, which springs a scroll view so that one of this object's children sits at the view's centre.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	/// <summary>Called when the spring has brought the child to the centre.</summary>
	public SpringPanel.OnFinished onFinished;
	/// <summary>Called when a child is chosen to be centred.</summary>
	public OnCenterCallback onCenter;

	[System.NonSerialized] UIScrollView mScrollView;
	[System.NonSerialized] GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Start() { Recenter(); }

	void OnEnable()
	{
		if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (mScrollView != null)
		{
			mScrollView.onDragFinished -= OnDragFinished;
			mScrollView.onDragFinished += OnDragFinished;
		}
	}

	void OnDisable()
	{
		if (mScrollView != null) mScrollView.onDragFinished -= OnDragFinished;
	}

	void OnDragFinished() { if (enabled) Recenter(); }

	/// <summary>Centres the active child nearest to the view's centre.</summary>
	public void Recenter()
	{
		if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (mScrollView == null || mScrollView.panel == null) return;
		Vector3[] corners = mScrollView.panel.worldCorners;
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
		Transform trans = transform;
		Transform closest = null;
		float min = float.MaxValue;
		for (int i = 0, imax = trans.childCount; i < imax; ++i)
		{
			Transform t = trans.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float sqrDist = (t.position - panelCenter).sqrMagnitude;
			if (sqrDist < min) { min = sqrDist; closest = t; }
		}
		CenterOn(closest, panelCenter);
	}

	/// <summary>Springs the scroll view so the target sits at the view's centre.</summary>
	public void CenterOn(Transform target)
	{
		if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (mScrollView == null || mScrollView.panel == null) return;
		Vector3[] corners = mScrollView.panel.worldCorners;
		CenterOn(target, (corners[2] + corners[0]) * 0.5f);
	}

	void CenterOn(Transform target, Vector3 panelCenter)
	{
		mCenteredObject = target != null ? target.gameObject : null;
		if (target != null)
		{
			Transform panelTrans = mScrollView.panel.transform;
			Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(panelCenter);
			if (!mScrollView.canMoveHorizontally) offset.x = 0f;
			if (!mScrollView.canMoveVertically) offset.y = 0f;
			offset.z = 0f;
			mScrollView.currentMomentum = Vector3.zero;
			SpringPanel.Begin(mScrollView.panel.gameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
		}
		if (onCenter != null) onCenter(mCenteredObject);
	}
}
