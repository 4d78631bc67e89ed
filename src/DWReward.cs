/*
 * An empty reward class with no fields, methods or behavior.
 */
using UnityEngine;

public class DWReward
{

}
