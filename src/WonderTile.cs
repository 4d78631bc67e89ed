/*
 * Tags one world-map tile with two values that WorldMap sets when it builds the tile: Coord, the
 * tile's spiral grid position, and NormalIdInVector, that position folded into -1..1 on each axis.
 * NormalIdInString writes the folded value as "x_y" for prefab and child names.
 */
using UnityEngine;

public class WonderTile : MonoBehaviour
{
    public string NormalIdInString
    {
        get
        {   
            return NormalIdInVector.x + "_" + NormalIdInVector.y;
        }
    }

    private Vector2 normalIdInVector;
    public Vector2 NormalIdInVector
    {
        get
        {
            return normalIdInVector;
        }

        internal set
        {
            normalIdInVector = value;
        }
    }

    private Vector2 coord;
    public Vector2 Coord
    {
        get
        {
            return coord;
        }

        internal set
        {
            coord = value;
        }
    }
}
