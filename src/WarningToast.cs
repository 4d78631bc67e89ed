/*
 * Recyclable warning popup: Animation resets alpha and position, tweens to (0, height, 0) while
 * fading over durion seconds, then passes the object to PrefabManagerEx.Instance.Destroy.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;

public class WarningPara
{
    public string titleId;
}

public class WarningToast : MonoBehaviour, IRecycle
{
    public UILabel content;
    public float height;
    public float durion;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public IEnumerator Animation()
    {
        // Resetting first makes a reused instance start at full alpha from the origin.
        OnFinalize();
        TweenPosition.Begin(gameObject, durion, new Vector3(0, height, 0));
        TweenAlpha.Begin(gameObject, durion, 0, 0);
        yield return new WaitForSeconds(durion);
        PrefabManagerEx.Instance.Destroy(gameObject);
    }

    public void OnFinalize()
    {
        GetComponent<UIPanel>().alpha = 1;
        transform.localPosition = Vector3.zero;
    }

    public void OnInitialize()
    {

    }
}
