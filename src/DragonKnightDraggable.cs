/*
 * Turns horizontal drags into rotation of the preview model, and keeps a static flag shared by all
 * instances that tells whether a drag is in progress.
 */
using UnityEngine;

public class DragonKnightDraggable : MonoBehaviour
{
	public DragonKnightPreview m_Preview;
	public static bool Dragging = false;
	private void OnDragStart() 
	{
		Dragging = true;
	}
	private void OnDragEnd() 
	{
        Dragging = false;
	}
	private void OnDrag(Vector2 delta) 
	{
        if (m_Preview)
        {
            m_Preview.Rotate(-delta.x);
        }
	}
}
