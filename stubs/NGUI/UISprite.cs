// Stand-in for the NGUI interface kit: UISprite, a widget that shows one sprite of an atlas.
using UnityEngine;
using UnityEngine.Headless;

public class UISprite : UIBasicSprite, IDescribe
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value ?? ""; }
	}

	/// <summary>Takes the size of its sprite, padding included.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sd = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (sd == null) return;
		int w = sd.width + sd.paddingLeft + sd.paddingRight;
		int h = sd.height + sd.paddingTop + sd.paddingBottom;
		if (w > 0) width = w;
		if (h > 0) height = h;
	}

	/// <summary>For the loop's screen: the sprite's name (nothing while fully transparent).</summary>
	string IDescribe.Describe()
	{
		if (finalAlpha < 0.001f || string.IsNullOrEmpty(mSpriteName)) return null;
		return "sprite: " + mSpriteName;
	}
}
