using UnityEngine;

/// <summary>
/// Marks the large plots of the city map: a plot under one is built on with the narrow,
/// opaque construction background.
/// </summary>
public class SuperPlotController : MonoBehaviour
{
}
