/*
 * Fades every SpriteRenderer under this object, inactive ones included, by changing only its
 * alpha. Hide and Show have iTween drive the alpha from 1 to 0 or from 0 to 1 over 0.2 s, calling
 * SetAlpha by name on each update. Back and QuickHide set the alpha at once.
 */
using UnityEngine;
using System.Collections;


public class SpriteRenderColorTweener : MonoBehaviour 
{
	private SpriteRenderer[] allRenders;

	public void Hide()
	{
		Hashtable ht = iTween.Hash("from",1f,"to",0f,"time",0.2f,"easetype","Linear","onupdate","SetAlpha");
		
		iTween.ValueTo(this.gameObject,ht);
	}

	private void SetAlpha(float alpha)
	{
		// Renderers are collected again on every call, so children added later are faded too.
		allRenders = GetComponentsInChildren<SpriteRenderer>(true);

		for(int i = 0 ;i <allRenders.Length; i++)
		{
			Color newColor =  new Color(allRenders[i].color.r, allRenders[i].color.g, allRenders[i].color.b, alpha);
			allRenders[i].color = newColor;
		}
	}

	public void Show()
	{
		Hashtable ht = iTween.Hash("from",0F,"to",1F,"time",0.2f,"easetype","Linear","onupdate","SetAlpha");

		iTween.ValueTo(this.gameObject,ht);
	}

	public void Back()
	{
		SetAlpha(1f);
	}

	public void QuickHide()
	{
		SetAlpha(0f);
	}
}
