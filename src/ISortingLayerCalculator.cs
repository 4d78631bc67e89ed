/*
 * Supplies a sorting layer both as a numeric ID and as a name.
 */
using UnityEngine;

public interface ISortingLayerCalculator
{
    int GetSortingLayerID();

    string GetSortingLayerName();
}
