/*
 * Serializable record of a community entry: icon path, description key, button key, link.
 */
using System;

[Serializable]
internal struct Community
{
	public string iconPath;

	public string desctiptionKey;

	public string buttonKey;

	public string linkURL;
}
