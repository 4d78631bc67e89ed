/*
 * Holds the benefit hashtable that BuildingComponent renders; the empty constructor leaves it
 * null.
 */
using System.Collections;
using UnityEngine;

public class BuildingComponentData : IComponentData {
    public Hashtable buildingTable;
    public BuildingComponentData(Hashtable table)
    {
        buildingTable = table;
    }
    public BuildingComponentData()
    {

    }
}
