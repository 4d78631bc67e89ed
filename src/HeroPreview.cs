/*
 * Loads a hero model prefab for the given gender, places it as a child of this object with a reset
 * local transform, and moves it onto the UI3D layer so it can be shown as a 3D preview.
 */
using UnityEngine;

public class HeroPreview : MonoBehaviour {

	// heroInstance
	private GameObject m_HeroInstance;
	// hero equip
	private HeroEquipments m_HeroEquipments = null;

	void Start () {
	
	}

	public void InitializeCharacter(HeroGender gender)
	{
		// heroPrefab stays null if the gender matches neither case or the load returns no
		// GameObject, and then nothing is instantiated.
		GameObject heroPrefab = null;
		// load hero model
		if (gender == HeroGender.Male) {
			heroPrefab = AssetManager.Instance.HandyLoad("Prefab/prefabs/hero_male", null) as GameObject;
		}
		else if (gender == HeroGender.Female) {
			heroPrefab = AssetManager.Instance.HandyLoad("Prefab/prefabs/hero_female", null) as GameObject;
		}
		
		if (heroPrefab != null) {
			m_HeroInstance = GameObject.Instantiate(heroPrefab) as GameObject;
			m_HeroInstance.transform.parent = gameObject.transform;
			m_HeroInstance.transform.localPosition = Vector3.zero;
			m_HeroInstance.transform.localRotation = Quaternion.identity;
			m_HeroInstance.transform.localScale = Vector3.one;
			m_HeroInstance.layer = LayerMask.NameToLayer("UI3D");
			// Only direct children are moved to UI3D; objects nested deeper keep whatever layer
			// the prefab gave them.
			int childCount = m_HeroInstance.transform.childCount;
			for (int i = 0; i < childCount;i++) {
				Transform child = m_HeroInstance.transform.GetChild(i);
				child.gameObject.layer = LayerMask.NameToLayer("UI3D");
			}		
		}		
	}

    public HeroEquipments GetHeroEquipments()
    {
        return m_HeroEquipments;
    }
}
