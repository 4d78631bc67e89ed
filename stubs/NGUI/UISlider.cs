// Stand-in for the NGUI interface kit: UISlider, a progress bar the player can drag.
using UnityEngine;

public class UISlider : UIProgressBar
{
	// As NGUI's slider dragged by its thumb: the value follows the finger's travel along the foreground widget
	// (a screen pixel one unit of the widget, the interface at its pixel-perfect size); the release ends the drag.
	void OnDrag(Vector2 delta)
	{
		if (mFG != null && mFG.width > 0) Set(mValue + delta.x / mFG.width, true);
	}

	void OnPress(bool pressed)
	{
		if (!pressed && onDragFinished != null) onDragFinished();
	}
}
