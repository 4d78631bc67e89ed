// Stand-in for the NGUI interface kit: UIButtonMessage, which on a click sends its target a message naming the
// clicked object (a button bar's tabs call their bar's OnClickHandler(GameObject) so).
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
