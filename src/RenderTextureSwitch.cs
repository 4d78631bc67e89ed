using UnityEngine;

public class RenderTextureSwitch : MonoBehaviour {
    public Camera renderCamera;
    public GameObject objectRoot;
    public GameObject canvas;
    public string lowLevelLayer = "NGUI";
    /// <summary>
    /// Check if system support RenderTexture.
    /// </summary>
    public bool CheckSystemSupport()
    {
        // Checked once in Awake; the fallback is never undone.
        return SystemInfo.supportsRenderTextures;
    }
    /// <summary>
    /// Switch To Lower Level Version here
    /// </summary>
    public void SwitchToLowLevel()
    {
        //Change Layer
        objectRoot.layer = LayerMask.NameToLayer(lowLevelLayer);
        //Disable RenderTexture Camera in GPU
        renderCamera.gameObject.SetActive(false);
        //Change your UI here
        canvas.SetActive(false);
    }
    /// <summary>
    /// Check sytem version, 
    /// and if it does not suppert,
    /// dosomethings
    /// </summary>
    public void CheckSystemAndSwitch()
    {
        if (!CheckSystemSupport())
        {
            SwitchToLowLevel();
        }
    }
    // Use this for initialization
	void Awake () {
        //Check in the beginning
        CheckSystemAndSwitch();
	}
}
