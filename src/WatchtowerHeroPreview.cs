/*
 * Spawns a hero preview object from a prefab when shown and destroys it when hidden, so equipment
 * can be read only while an instance exists.
 */
using UnityEngine;

public class WatchtowerHeroPreview : MonoBehaviour {

	public GameObject m_HeroPreviewPrefab;

	private GameObject m_HeroInstance;
	private HeroPreview m_HeroPreview;

	public void Show(HeroGender gender)
	{
		gameObject.SetActive(true);

		m_HeroInstance = Instantiate(m_HeroPreviewPrefab) as GameObject;
		m_HeroPreview = m_HeroInstance.GetComponent<HeroPreview>();
		m_HeroPreview.InitializeCharacter(gender);
	}

	public void Hide()
	{
		m_HeroPreview = null;
		Destroy(m_HeroInstance);

		gameObject.SetActive(false);
	}

	public void OnClose()
	{
		Hide();
	}

	public HeroEquipments GetHeroEquipments()
	{
		// This is null before the first Show and again after Hide, which clears the reference
		// before destroying the instance.
		if(m_HeroPreview != null)
			return m_HeroPreview.GetHeroEquipments();
		else
			return null;
	}
}
