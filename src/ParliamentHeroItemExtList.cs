/*
 * Adds one ParliamentHeroItemExt child per card to the table, in list order, then lays the table
 * out once.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;

public class ParliamentHeroItemExtList : MonoBehaviour {

    [SerializeField]
    private ParliamentHeroItemExt itemPrefab;
    [SerializeField]
    private UITable container;

    public void SetData(List<LegendCardData> datas)
    {
        for (int i = 0; i < datas.Count; i++)
        {
            var item = GetItem();
            item.SetData(datas[i]);
        }
        container.Reposition();
    }

    private ParliamentHeroItemExt GetItem()
    {
        // AddChild clones the prefab under the container; activating the clone covers a prefab
        // stored inactive.
        var go = NGUITools.AddChild(container.gameObject, itemPrefab.gameObject);
        NGUITools.SetActive(go, true);
        var item = go.GetComponent<ParliamentHeroItemExt>();
        return item;
    }
}
