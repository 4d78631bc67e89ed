/*
 * Buff display data: text and icon fields plus an untyped Data payload, refreshed on demand.
 */
using UnityEngine;

public interface IBuffUIData
{
    string Icon
    {
        get;
        set;
    }
    string Name
    {
        get;
        set;
    }
    string IconPath
    {
        get;
        set;
    }
    string Desc
    {
        get;
        set;
    }

    object Data
    {
        get;
        set;
    }

    /// <summary>
    /// Progress, remaining time and running state are queried separately from the text fields.
    /// </summary>
    void Refresh();

    float GetProgressValue();

    int RemainTime();

    bool IsRunning();
}
