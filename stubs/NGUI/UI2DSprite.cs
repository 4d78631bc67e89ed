// Stand-in for the NGUI interface kit: UI2DSprite, a widget that shows a Unity 2D sprite.
using UnityEngine;
using UnityEngine.Headless;

public class UI2DSprite : UIBasicSprite, IDescribe
{
	[SerializeField] Sprite mSprite;

	public Sprite sprite2D
	{
		get { return mSprite; }
		set { mSprite = value; }
	}

	/// <summary>For the loop's screen: the sprite's name (nothing while fully transparent or empty).</summary>
	string IDescribe.Describe()
	{
		if (finalAlpha < 0.001f || mSprite == null) return null;
		return "sprite: " + mSprite.name;
	}
}
