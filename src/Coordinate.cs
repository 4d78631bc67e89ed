/*
 * A kingdom-plus-tile location (K, X, Y) stored as a mutable struct. It is built from server data
 * by the Decode overloads, formatted for display, compared field by field with Equals(Coordinate),
 * and hashed through its string form.
 */
using DB;

public struct Coordinate
{
    public int K;
    public int X;
    public int Y;

    public Coordinate(int k, int x, int y)
    {
        K = k;
        X = x;
        Y = y;
    }

    public static Coordinate zero = new Coordinate(0, 0, 0);

    public override string ToString()
    {
        return MapUtils.GetCoordinateString(K, X, Y);
    }

    /// <summary>
    /// Only X and Y go into the localized text, under the parameter keys "0" and "1"; K is left
    /// out.
    /// </summary>
    public string ToShortString() { //short string for kindom can overthrow case [x,y] because world coord is the same in the end
        var dict = new System.Collections.Generic.Dictionary<string, string>();
        dict.Add("0", X.ToString());
        dict.Add("1", Y.ToString());
        return I2.Loc.ScriptLocalization.GetWithPara("kingdom_coordinates_x_y", dict, true);
    }

    /// <summary>
    /// Hashes the string from MapUtils rather than the fields, so it costs a string build on every
    /// call.
    /// </summary>
    public override int GetHashCode()
    {
        return ToString().GetHashCode();
    }

    public bool Equals(Coordinate other)
    {
        return K == other.K && X == other.X && Y == other.Y;
    }

    #region Decoder
    public struct Params
    {
        public const string KEY = "location";
        public const string LOCATION_K = "k";
        public const string LOCATION_X = "x";
        public const string LOCATION_Y = "y";
    }

    public bool Decode(object orgData)
    {
        if (orgData == null) return false;

        System.Collections.Hashtable inData = orgData as System.Collections.Hashtable;
        if (null == inData)
        {
            return false;
        }

        bool ret = false;

        // |= runs all three updates even after one returns true. The result is true if any of the
        // three calls returned true.
        ret |= DatabaseTools.UpdateData(inData, "k", ref this.K);
        ret |= DatabaseTools.UpdateData(inData, "x", ref this.X);
        ret |= DatabaseTools.UpdateData(inData, "y", ref this.Y);

        return ret;
    }

    /// <summary>
    /// Each value is parsed from its ToString text and is assigned only when it parses and differs
    /// from the current field. The result is true only if a field changed.
    /// </summary>
    public bool Decode(object inK, object inX, object inY)
    {
        int intValue;
        bool ret = false;

        if (inK != null && int.TryParse(inK.ToString(), out intValue) && intValue != this.K)
        {
            this.K = intValue;
            ret = true;
        }
        if (inX != null && int.TryParse(inX.ToString(), out intValue) && intValue != this.X)
        {
            this.X = intValue;
            ret = true;
        }
        if (inY != null && int.TryParse(inY.ToString(), out intValue) && intValue != this.Y)
        {
            this.Y = intValue;
            ret = true;
        }

        return ret;
    }

    public string ShowInfo()
    {
        return string.Format("({0}, {1}, {2})", K, X, Y);
    }
    #endregion
}
