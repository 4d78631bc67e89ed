/*
 * Makes UITable sort its children with customSort, which must be set first, because List.Sort
 * throws ArgumentNullException on a null Comparison.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISortableTable: UITable
{
    public System.Comparison<Transform> customSort;

    protected override void Sort(List<Transform> list)
    {
        list.Sort(customSort);
    }   
}
