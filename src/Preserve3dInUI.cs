/*
 * Detaches this object from its parent at Awake but keeps its active state following the parent's,
 * checking both in LateUpdate and just before rendering.
 */
using UnityEngine;

public class Preserve3dInUI : MonoBehaviour
{
	GameObject _parent;

	void Awake()
	{
		// The object must have a parent when it wakes, otherwise this throws.
		_parent = transform.parent.gameObject;

		transform.parent = null;

		// Also syncing before rendering catches a parent toggled after LateUpdate in the same
		// frame.
		Application.onBeforeRender += LateUpdate;
	}

	void OnDestroy()
	{
		Application.onBeforeRender -= LateUpdate;
	}

	void LateUpdate()
	{
		if (!_parent.activeInHierarchy && this.gameObject.activeSelf) {
			this.gameObject.SetActive(false);
		}

		if (_parent.activeInHierarchy && !this.gameObject.activeSelf) {
			this.gameObject.SetActive(true);
		}
	}
}
