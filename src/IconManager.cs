using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Lazily created singleton that maps keys to icon paths read from comma-separated text, one
/// "key,path" pair per line. Initialize replaces all previous entries, and GetIconPath looks paths
/// up afterwards.
/// </summary>
public class IconManager
{

	private static IconManager m_Instance = null;
	private Dictionary<string, string> m_IconDict = new Dictionary<string, string>();

	public static IconManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new IconManager();
			}
			return m_Instance;
		}
	}

	public void Initialize(string text)
	{
		m_IconDict.Clear();
		if (!string.IsNullOrEmpty(text))
		{
			string stext = string.Empty;
			using (StringReader reader = new StringReader(text))
			{
				while((stext =reader.ReadLine())!=null)
				{
					string[] stextArray = stext.Split(new char[]{','});
					// Lines with fewer or more than two comma-separated fields are skipped. For a
					// repeated key, the first line's value is kept.
					if (stextArray.Length == 2) {
						string key = stextArray[0];
						string icon = stextArray[1];
						if (!m_IconDict.ContainsKey(key)) {
							m_IconDict.Add(key, icon);
						}
					}
				}
			}
		}
	}

	public string GetIconPath(string key)
	{
		string path = string.Empty;

		// On a missing key, TryGetValue sets path to null, so callers get null rather than an
		// empty string.
		m_IconDict.TryGetValue(key, out path);
		return path;
	}
}
