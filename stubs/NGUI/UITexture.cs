// Stand-in for the NGUI interface kit: UITexture, a widget that shows a whole texture.
using UnityEngine;
using UnityEngine.Headless;

public class UITexture : UIBasicSprite, IDescribe
{
	[SerializeField] Texture mTexture;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	/// <summary>The part of the texture shown, in UV space (all of it by default).</summary>
	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; }
	}

	/// <summary>Takes the size of its texture.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture == null) return;
		if (mTexture.width > 0) width = mTexture.width;
		if (mTexture.height > 0) height = mTexture.height;
	}

	/// <summary>For the loop's screen: the texture's name (nothing while fully transparent or empty).</summary>
	string IDescribe.Describe()
	{
		if (finalAlpha < 0.001f || mTexture == null) return null;
		return "texture: " + mTexture.name;
	}
}
