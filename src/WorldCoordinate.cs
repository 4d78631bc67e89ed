/*
 * Integer X, Y pair for world grid cells, with squared distance and a text form. The hash is taken
 * from that text, so equal pairs hash alike.
 */
using UnityEngine;

public struct WorldCoordinate
{
    public int X;
    public int Y;

    public WorldCoordinate(int x, int y)
    {
        X = x;
        Y = y;
    }

    public void Set(int x, int y)
    {
        X = x;
        Y = y;
    }

    /// <summary>
    /// Squared, so no root is needed. For example, (0, 0) to (3, 4) gives 25.
    /// </summary>
    public static int DistanceSquared(WorldCoordinate a, WorldCoordinate b)
    {
        int dX = a.X - b.X;
        int dY = a.Y - b.Y;

        return dX * dX + dY * dY;
    }

    public override string ToString()
    {
        return string.Format("X:{0} Y:{1}", X, Y);
    }

    public override int GetHashCode()
    {
        return ToString().GetHashCode();
    }

    public bool Equals(WorldCoordinate other)
    {
        return (X == other.X) && (Y == other.Y);
    }

}
