using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Lazily created singleton that maps keys to display names read from comma-separated text, one
/// "key,name" pair per line. Initialize clears earlier entries before loading, and GetName reads
/// them back.
/// </summary>
public class NameManager
{
	
	private static NameManager m_Instance = null;
	private Dictionary<string, string> m_NameDict = new Dictionary<string, string>();
	
	public static NameManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new NameManager();
			}
			return m_Instance;
		}
	}
	
	public void Initialize(string text)
	{
		m_NameDict.Clear();
		if (!string.IsNullOrEmpty(text))
		{
			string stext = string.Empty;
			using (StringReader reader = new StringReader(text))
			{
				while((stext =reader.ReadLine())!=null)
				{
					string[] stextArray = stext.Split(new char[]{','});
					// A line is used only if it splits into exactly two fields; any other line is
					// ignored. The first occurrence of a key wins.
					if (stextArray.Length == 2)
					{
						string key = stextArray[0];
						string name = stextArray[1];
						if (!m_NameDict.ContainsKey(key))
						{
							m_NameDict.Add(key, name);
						}
					}
				}
			}
		}
	}
	
	public string GetName(string key)
	{
		string name = string.Empty;
		
		// A missing key makes TryGetValue write null into name, so the empty-string start value is
		// not returned.
		m_NameDict.TryGetValue(key, out name);
		return name;
	}
}
