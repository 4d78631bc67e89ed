// Stand-in for the NGUI interface kit: UIRoot, the top of an interface, which scales it to a fixed virtual height.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	/// <summary>Virtual screen height in pixels that the interface is laid out for.</summary>
	public int manualHeight = 720;

	/// <summary>Virtual screen width in pixels that the interface is designed for.</summary>
	public int manualWidth = 1280;

	public int activeHeight { get { return Mathf.Max(2, manualHeight); } }

	/// <summary>Virtual screen width: the active height at the screen's aspect.</summary>
	internal float activeWidth
	{
		get
		{
			float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 16f / 9f;
			return activeHeight * aspect;
		}
	}

	void Start() { UpdateScale(); }

	void Update() { UpdateScale(); }

	/// <summary>One virtual pixel is 2/activeHeight world units, so the interface spans an orthographic camera of size 1.</summary>
	void UpdateScale()
	{
		float s = 2f / activeHeight;
		Vector3 ls = transform.localScale;
		if (Mathf.Abs(ls.x - s) > 1e-6f || Mathf.Abs(ls.y - s) > 1e-6f || Mathf.Abs(ls.z - s) > 1e-6f)
			transform.localScale = new Vector3(s, s, s);
	}
}
