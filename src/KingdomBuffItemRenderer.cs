/*
 * One section of the buff popup that lists the active buffs of a single type. SetData stores the
 * type, points the pool at the item prefab and builds the list. The build filters the payload's
 * list, sorts it, and takes one KingdomBuffSubItemRenderer per buff from the pool. It forwards
 * each row's finish event upward. ClearData unhooks the rows and returns them to the pool, and
 * every rebuild calls it first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using E_KingdomBuffType = KingdomBuffPayload.KingdomBuffType;
using KingdomBuffData = KingdomBuffPayload.KingdomBuffData;

public class KingdomBuffItemRenderer : MonoBehaviour {

	public UITable table = null;
	public GameObject itemPrefab = null;
	public GameObject itemRoot = null;

	/// <summary>
	/// Raised whenever any row reports that its buff has expired.
	/// </summary>
	public Action onKingdomBuffFinished = null;

	/// <summary>
	/// Keyed by the row's position in the sorted list, 0 to count-1.
	/// </summary>
	private Dictionary<int, KingdomBuffSubItemRenderer> _itemDict = new Dictionary<int, KingdomBuffSubItemRenderer>();
	private GameObjectPool _itemPool = new GameObjectPool();
	private E_KingdomBuffType _buffType = E_KingdomBuffType.KINGDOM;

	public void SetData(KingdomBuffPayload.KingdomBuffType buffType) {
		_buffType = buffType;

        _itemPool.Initialize(itemPrefab, itemRoot);
        UpdateUI();
    }

    private void UpdateUI() {
		// Reading the list first removes expired entries, and removes alliance entries for players
		// without an alliance.
		var showList = KingdomBuffPayload.Instance.KingdomBuffDataList.FindAll((x) => {
			return x.buffType == _buffType;
		});

		// The alliance section hides itself when it has no buffs; the kingdom section stays
		// visible even when empty.
		if (_buffType != E_KingdomBuffType.KINGDOM) {
			NGUITools.SetActive(gameObject, showList != null && showList.Count > 0);
		}

        ClearData();
		if (showList != null) {
			if (_buffType == E_KingdomBuffType.KINGDOM) {
				// Kingdom buffs are ordered by start time, earliest first; alliance buffs by
				// buffId.
				showList.Sort((a, b) => {
					return a.startTime.CompareTo(b.startTime);
				});
			} else {
				showList.Sort((a, b) => {
					return a.buffId.CompareTo(b.buffId);
				});
			}

			for (int i = 0; i < showList.Count; i++) {
				KingdomBuffSubItemRenderer subItem = CreateItemRenderer(showList[i]);
				// ClearData has just emptied the dictionary, so keys 0..n-1 cannot collide here.
				_itemDict.Add(i, subItem);
			}
		}
		Reposition();
    }

    public void ClearData() {
        foreach (var item in _itemDict) {
            item.Value.ClearData();
			// Unhooking before release keeps pooled objects from gathering handlers when they are
			// reused.
			item.Value.onKingdomBuffFinished -= OnKingdomBuffFinished;
            GameObject itemObj = item.Value.gameObject;
            itemObj.SetActive(false);
            _itemPool.Release(itemObj);
        }
        _itemDict.Clear();
        _itemPool.Clear();
    }

	private void Reposition() {
		table.repositionNow = true;
		table.Reposition();
	}

	private KingdomBuffSubItemRenderer CreateItemRenderer(KingdomBuffData buffData) {
		var itemObj = _itemPool.AddChild(table.gameObject);
		itemObj.SetActive(true);
		var itemRenderer = itemObj.GetComponent<KingdomBuffSubItemRenderer>();
		itemRenderer.SetData(buffData);
		itemRenderer.onKingdomBuffFinished += OnKingdomBuffFinished;
		return itemRenderer;
	}

	private void OnKingdomBuffFinished () {
		if (onKingdomBuffFinished != null) {
			onKingdomBuffFinished();
		}
	}
}
