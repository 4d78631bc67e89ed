/*
 * Shows one selectable portrait loaded from the path prefix plus index; Normal shows the blocker
 * at scale 1, and HighLight hides it and scales the portrait to 1.1.
 */
using UnityEngine;

public class PlayerProfilePortaitRender : MonoBehaviour
{
	private const string PATH_PRE = "Texture/Hero/player_portrait_";

	public int index;
	public GameObject zBlock;
	public UITexture texture;
	public void Init()
	{
		Utils.SetPortrait (texture, PATH_PRE + index);
	}

	public void Normal()
	{
		zBlock.SetActive (true);
		transform.localScale = Vector3.one;
	}

	public void HighLight()
	{
		zBlock.SetActive (false);
		transform.localScale = Vector3.one * 1.1f;
	}
}
