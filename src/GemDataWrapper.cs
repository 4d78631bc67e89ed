/*
 * Pairs a gem record with a count; the refine dialog shows wrappers with a count above one as
 * sliders and the rest as toggles.
 */
using UnityEngine;

public class GemDataWrapper
{
    private DB.GemData gemData;

    public DB.GemData GemData {
        get {
            return this.gemData;
        }
        set {
            this.gemData = value;
        }
    }

    private int gemCount;

    public int GemCount {
        get {
            return this.gemCount;
        }
        set {
            this.gemCount = value;
        }
    }


    public GemDataWrapper(DB.GemData gemData,int count)
    {
        GemData = gemData;
        GemCount = count;
    }
}
