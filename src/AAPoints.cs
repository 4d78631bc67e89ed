/*
 * Plain container of four x and four y float coordinates.
 */
using UnityEngine;

public class AAPoints {

    public float x1;
    public float x2;
    public float x3;
    public float x4;
    public float y1;
    public float y2;
    public float y3;
    public float y4;
}
