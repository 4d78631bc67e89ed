/*
 * Creates one hidden hero preview when the panel starts and places it beside this panel. It also
 * passes march detail data to the player, army and boost sections, which each read their own
 * fields from the same hashtable.
 */
using UnityEngine;
using System.Collections;

public class WatchtowerMarchDetailPanel : MonoBehaviour {

	public GameObject m_HeroPreviewPrefab;
	public WatchtowerPlayerInfo m_PlayerInfo;
	public WatchtowerArmyInfo m_ArmyInfo;
	public WatchtowerBoostInfo m_BoostInfo;

	private GameObject m_HeroPreviewInstance;
	private WatchtowerHeroPreview m_HeroPreview;

	void Start()
	{
		m_HeroPreviewInstance = Instantiate(m_HeroPreviewPrefab) as GameObject;
		m_HeroPreview = m_HeroPreviewInstance.GetComponent<WatchtowerHeroPreview>();
		// Hide deactivates the preview object, and it stays hidden until OnHeroClick calls Show.
		m_HeroPreview.Hide();
		// The preview is placed under this panel's parent. Its local transform is then reset so it
		// sits at that parent's origin with no rotation and unit scale.
		m_HeroPreviewInstance.transform.parent = gameObject.transform.parent;
		m_HeroPreviewInstance.transform.localPosition = Vector3.zero;
		m_HeroPreviewInstance.transform.localRotation = Quaternion.identity;
		m_HeroPreviewInstance.transform.localScale = Vector3.one;
	}

	public void OnHeroClick()
	{
		m_HeroPreview.Show(HeroGender.Male);
	}

	public void UpdateMarcheDetailData(Hashtable data)
	{
		m_PlayerInfo.SetMarchDetailData(data);
		m_ArmyInfo.SetMarchDetailData(data);
		m_BoostInfo.SetMarchDetailData(data);
	}
}
