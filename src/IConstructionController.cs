/*
 * Construction view driven by tile data, with reset and sorting-layer control.
 */
using UnityEngine;

public interface IConstructionController
{
	void UpdateUI (TileData tile);

	void Reset ();

	void SetSortingLayerID (int sortingLayerID);
}
