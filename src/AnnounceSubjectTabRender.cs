/*
 * Draws one subject tab of the login announcement list, with a selected look and an unselected
 * look held as two objects that are switched as a pair. SetData stores the name and index and
 * applies the starting state. A click resets every tab under the same parent, selects this one and
 * reports its index through OnCurrentCatalogClicked.
 */
using System;
using UnityEngine;

/// <summary>
/// Announce subject tab render.
/// </summary>
public class AnnounceSubjectTabRender : MonoBehaviour
{
	[SerializeField]
	private UILabel _labelSelected;

	[SerializeField]
	private UILabel _labelUnselected;

	[SerializeField]
	private GameObject _objSelected;

	[SerializeField]
	private GameObject _objUnselected;

	public Action<int> OnCurrentCatalogClicked;

    private string _catalogName;

    private int _catalogIndex;

	private bool _defaultSelected;

	public void SetData(string name, int catalogIndex = -1, bool selected = false)
	{
		_catalogName = name;
		_catalogIndex = catalogIndex;
		_defaultSelected = selected;
        UpdateUI(); 
    }


	public void OnCatalogClicked()
	{
		// Reset the other tabs.
		AnnounceSubjectTabRender[] tabRenders = transform.parent.GetComponentsInChildren<AnnounceSubjectTabRender>();
		if (null != tabRenders)
		{
			for (int i = 0; i < tabRenders.Length; ++i)
			{
				tabRenders[i].ResetCatalog();
			}
		}

		// Set the current catalog.
		SetCatalog();
	}

	public void ResetCatalog()
	{
		NGUITools.SetActive(_objSelected, false);
		NGUITools.SetActive(_objUnselected, true);
	}

	/// <summary>
	/// Selects this catalog.
	/// </summary>
	private void SetCatalog()
	{
		NGUITools.SetActive(_objSelected, true);
		NGUITools.SetActive(_objUnselected, false);

		if (null != OnCurrentCatalogClicked)
			OnCurrentCatalogClicked(_catalogIndex);
	}

	private void UpdateUI()
	{
		// Both labels get the same name so the text shows in either state.
		_labelUnselected.text = _labelSelected.text = _catalogName;
		if (_defaultSelected)
            SetCatalog();
		else
            ResetCatalog();
	}
}
