using UnityEngine;

public class ResourceCollection : MonoBehaviour {

    public UILabel content;
	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Removes this object through PrefabManagerEx when the animation signals its end.
    /// </summary>
    public void OnAnimationFinished()
    {
        PrefabManagerEx.Instance.Destroy(gameObject);
    }
}
