/*
 * A MonoBehaviour holding only a private string field, initially empty.
 */
using UnityEngine;

public class SystemAnnouncementTest : MonoBehaviour {
	
	private string text = string.Empty;
}
