/*
 * Builds a row of TroopInfoBar clones under a UITable and reports when the table has laid them
 * out. SetData clears the earlier bars, clones the template once per entry, and names each clone
 * with successive characters starting at 'a'. It then subscribes to onReposition and asks for a
 * reposition. OnReposition unsubscribes, sets positioned and raises OnTablePositioned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HorizontalTroopList : MonoBehaviour
{
	public TroopInfoBar troopInfoTemplate;
	public UITable table;
	public Action<HorizontalTroopList> OnTablePositioned;

	public bool positioned;

	private List<TroopInfoBar> _infoBars = new List<TroopInfoBar>();
	private String _infoTemplateName;
	private char _currentChar = 'a';

    public void Start()
    {
        // Saved so Clear can give each clone the template's name back before destroying it.
        _infoTemplateName = troopInfoTemplate.gameObject.name;
    }

	public void SetData(List<KeyValuePair<TroopInfo, KeyValuePair<int, int>>> troopData)
	{
		Clear();

		foreach(var kvp in troopData)
		{
			var parentObject = table.gameObject;

			GameObject infoObject = NGUITools.AddChild(parentObject, troopInfoTemplate.gameObject);
			TroopInfoBar info = infoObject.GetComponent<TroopInfoBar>();
			info.SetData(kvp.Key, kvp.Value.Key, kvp.Value.Value);
			
			// Names run 'a', 'b', 'c' and onward, and Clear restarts them at 'a'. After 'z' the
			// next name is '{'.
			infoObject.name = _currentChar.ToString();
			++_currentChar;
			
			infoObject.gameObject.SetActive(true);
			_infoBars.Add(info);
		}

		// OnReposition removes this handler when it runs, so each request fires the callback once.
		table.onReposition += OnReposition;
		table.repositionNow = true;
	}

	public void Clear()
	{
		positioned = false;
		_currentChar = 'a';

		foreach (var info in _infoBars)
		{
			info.gameObject.name = _infoTemplateName;
			info.gameObject.SetActive(false);
			PrefabManagerEx.Instance.Destroy(info.gameObject);
		}

		_infoBars.Clear();
	}

	void OnReposition()
	{
		table.onReposition -= OnReposition;
		positioned = true;

		if (OnTablePositioned != null)
		{
			OnTablePositioned(this);
		}
	}
}
