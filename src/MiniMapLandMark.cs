/*
 * Holds the tile X and Y of a mini map marker, which PlotFlag sets.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MiniMapLandMark : MonoBehaviour {

	public int X;
	public int Y;
}
