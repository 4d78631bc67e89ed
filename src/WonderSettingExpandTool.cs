/*
 * Collapsible section. Setting isExpanded plays the expand area's scale tween and the button's
 * rotation tween forward or back, and the button click toggles it. The tweens play only when the
 * value actually changes.
 */
using UnityEngine;
using System;

public class WonderSettingExpandTool : MonoBehaviour
{
	private bool _isExpanded;

	private bool _isExpandEnable = true;

    [System.Serializable]
    protected class Panel
    {
        public Transform staticArea;
        public UIWidget expandArea;
        public TweenScale expandAreaScale;
        public UIButton expandButton;
        public TweenRotation expandButtonRotate;
    }

    [SerializeField]
	private Panel panel;

	public bool isExpanded
	{
		get
		{
			return _isExpanded;
		}
		set
		{
			// Setting the same value again plays no tween.
			if(_isExpanded != value)
			{
				_isExpanded = value;

				if (panel.expandAreaScale != null)
					panel.expandAreaScale.Play(_isExpanded);

				if (panel.expandButtonRotate != null)
					panel.expandButtonRotate.Play(_isExpanded);
			}
		}
	}

	public bool isExpandEnable
	{
		get
		{
			return _isExpandEnable;
		}
		set
		{
			_isExpandEnable = value;
			// Turns off the expand button component itself, not just the flag.
			panel.expandButton.enabled = value;
		}
	}

	public void SetDetailHeight(int height)
	{
		if (panel.expandArea != null)
			panel.expandArea.height = height;
	}

	public void OnExpandButtonClick()
	{
		isExpanded = !isExpanded;
	}

	/// <summary>
	/// Sets the height and forces the scale to zero directly. If the section was already collapsed,
	/// the setter plays no tween.
	/// </summary>
	public void ResetExpandArea(int height)
	{
		panel.expandArea.height = height;
		panel.expandArea.transform.localScale = new Vector3(0, 0, 0);
		isExpanded = false;
	}
}
