/*
 * Gives the altar BuildingControllerNew's behavior, adding or overriding nothing.
 */
using UnityEngine;
using I2.Loc;
using Ixnelix;
using Pathfinding.Serialization.JsonFx;

public class BuildingControllerAltar : BuildingControllerNew
{
}
