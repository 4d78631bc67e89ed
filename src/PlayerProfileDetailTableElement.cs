/*
 * Fills a titled table of name/value rows, reusing label-pair children and creating more from a
 * prefab when there are too few.
 */
using UnityEngine;
using System.Collections.Generic;

public class NameValuePair {
	public string nameKey;
	public string value;
	public NameValuePair(string nameKey, string value)
	{
		this.nameKey = nameKey;
		this.value = value;
	}
}

public class PlayerProfileDetailTableElement : MonoBehaviour {

	const string LABEL_PAIR_PATH = "Prefab/UI/Dialogs/PlayerProfile/LabelPair";
	public UILabel titleLabel;
	private List<NameValuePair> pairs;
	public void UpdateUI(string title, List<NameValuePair> pairs)
	{
		titleLabel.text = title;
		PlayerProfileLabelPair[] labelPairs = GetComponentsInChildren<PlayerProfileLabelPair>(true);
		GameObject labePairPrefab = AssetManager.Instance.HandyLoad(LABEL_PAIR_PATH) as GameObject;
		// Every existing row is hidden first, then the first pairs.Count rows are shown again with
		// the new data. Example: 3 rows and 5 pairs reuse 3 rows and add 2; a later call with 2
		// pairs finds all 5, shows 2 and hides 3.
		for (int i = 0; i< labelPairs.Length; i++)
		{
			labelPairs[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < pairs.Count; i++)
		{
			if( i >= labelPairs.Length)
			{
				GameObject obj = NGUITools.AddChild(this.gameObject, labePairPrefab);
				obj.GetComponent<PlayerProfileLabelPair>().UpdateUI(pairs[i].nameKey, pairs[i].value);
			}
			else
			{
				labelPairs[i].gameObject.SetActive(true);
				labelPairs[i].UpdateUI(pairs[i].nameKey, pairs[i].value);
			}
		}
	}
}
