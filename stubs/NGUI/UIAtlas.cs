// Stand-in for the NGUI interface kit: UIAtlas and UISpriteData, the sprite sheets that UISprite draws from.
using System.Collections.Generic;
using UnityEngine;

/// <summary>One sprite of an atlas: its place on the sheet, its nine-slice border and its padding.</summary>
[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x = 0;
	public int y = 0;
	public int width = 0;
	public int height = 0;

	public int borderLeft = 0;
	public int borderRight = 0;
	public int borderTop = 0;
	public int borderBottom = 0;

	public int paddingLeft = 0;
	public int paddingRight = 0;
	public int paddingTop = 0;
	public int paddingBottom = 0;
}

/// <summary>
/// A sprite sheet. An atlas that lists its sprites answers only those. A blank one (a placeholder
/// prefab, as headless runs load them: no sheet data) lists none and answers any name with a
/// sprite of that name, of a nominal size, added to its list, so sprite names still show.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	/// <summary>Size given to the sprites that a blank atlas makes up.</summary>
	const int PlaceholderSize = 64;

	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
	[SerializeField] Material material;
	[SerializeField] bool mPlaceholder;

	public Material spriteMaterial
	{
		get { return material; }
		set { material = value; }
	}

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		if (mSprites == null) mSprites = new List<UISpriteData>();
		if (mSprites.Count == 0) mPlaceholder = true;
		for (int i = 0; i < mSprites.Count; ++i)
			if (mSprites[i] != null && mSprites[i].name == name) return mSprites[i];
		if (!mPlaceholder) return null;
		UISpriteData sd = new UISpriteData { name = name, width = PlaceholderSize, height = PlaceholderSize };
		mSprites.Add(sd);
		return sd;
	}
	/// <summary>Names of the listed sprites that start with the prefix, in name order.</summary>
	internal List<string> GetListOfSprites(string prefix)
	{
		List<string> names = new List<string>();
		if (mSprites == null) return names;
		foreach (UISpriteData sd in mSprites)
			if (sd != null && !string.IsNullOrEmpty(sd.name) && (string.IsNullOrEmpty(prefix) || sd.name.StartsWith(prefix)))
				names.Add(sd.name);
		names.Sort(string.CompareOrdinal);
		return names;
	}
}
