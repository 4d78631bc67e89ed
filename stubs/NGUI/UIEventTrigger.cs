// Stand-in for the NGUI interface kit: UIEventTrigger, which runs delegate lists on the touch messages its object receives.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	/// <summary>The trigger whose delegates are running.</summary>
	public static UIEventTrigger current;

	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onDragStart = new List<EventDelegate>();

	void Run(List<EventDelegate> list)
	{
		if (current != null || !enabled || !gameObject.activeInHierarchy) return;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = null; }
	}

	void OnPress(bool pressed) { Run(pressed ? onPress : onRelease); }

	void OnClick() { Run(onClick); }

	void OnDragStart() { Run(onDragStart); }
}
