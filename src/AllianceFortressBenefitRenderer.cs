/*
 * Fills a benefit entry's title and content labels and loads its icon texture by image name
 * through the shared builder.
 */
using UnityEngine;

public class AllianceFortressBenefitRenderer : MonoBehaviour 
{
	public UILabel m_Title;
	public UILabel m_Content;
	public UITexture m_Icon;

	public void SetData(string title, string content, string image)
	{
		m_Title.text = title;
		m_Content.text = content;
        BuilderFactory.Instance.HandyBuild(m_Icon, image, null, true, false, string.Empty);
	}
}
