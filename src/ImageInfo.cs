/*
 * One image row: its id and the name of the atlas holding it.
 */
using UnityEngine;

/// <summary>
/// Image信息
/// </summary>
public class ImageInfo
{
	public int internalId;
	
	[Config(Name = "id")]
	public string ID;
	
	[Config(Name = "altasName")]
	public string AltasName;
}
