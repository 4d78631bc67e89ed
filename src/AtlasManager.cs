/*
 * Holds serialized references to five UI atlases and publishes the most recently awakened instance
 * through the static inst accessor, which is set in Awake.
 */
using UnityEngine;

public class AtlasManager : MonoBehaviour 
{
	private static AtlasManager _inst;
	public static AtlasManager inst { get { return _inst; } }

    [SerializeField] public UIAtlas atlasCommon;
    [SerializeField] public UIAtlas atlasBasicGui;
    [SerializeField] public UIAtlas atlasGemIcons;
    [SerializeField] public UIAtlas atlasPVETiles;
    [SerializeField] public UIAtlas atlasGUI_2;
	void Awake () 
    {
		_inst = this;
	}

    void Start()
    {
    }

	// Update is called once per frame
	void Update () 
    {
	
	}
}
