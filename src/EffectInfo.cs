using UnityEngine;

/// <summary>
/// A skill display effect (a row of skill_display_effect.json): the effect's resource, which end of the
/// march it plays at, its offset from there and how long it lasts.
/// </summary>
public class EffectInfo
{
	public enum EffectTarget
	{
		SOURCE,
		TARGET,
	}

	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "fx_name")]
	public string fxName;

	[Config(Name = "target")]
	public string effectTarget;

	[Config(Name = "offset_x")]
	public float offsetX;

	[Config(Name = "offset_y")]
	public float offsetY;

	[Config(Name = "duration")]
	public float duration;

	public Vector3 GetOffSet()
	{
		return new Vector3(offsetX, offsetY, 0f);
	}
}
