// Stand-in for the NGUI interface kit: UIDrawCall, a panel's batch of geometry; headless only its clipping modes and render queue remain.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None = 0,
		TextureMask = 1,
		SoftClip = 3,
		ConstrainButDontClip = 4,
	}

	public int renderQueue = 3000;
}
