//自己建立的特效数据结构
using UnityEngine;
/// <summary>
/// Describes one effect to play, with its source and target world positions, and holds the config
/// row looked up by internalID.
/// </summary>
public class EffectData
{
    public int internalID;
    public Vector3 marchPosition;
    public Vector3 targetPosition;
    private EffectInfo info;

    public EffectData(int internalID, Vector3 sourcePosition, Vector3 targetPosition)
    {
        this.internalID = internalID;
        marchPosition = sourcePosition;
        this.targetPosition = targetPosition;
        // The lookup can yield null, and then GetEffectResourceName returns an empty string so
        // that nothing is played.
        info = ConfigManager.inst.DB_Effect.GetEffectInfoByInternalID(internalID);
    }
    public string GetEffectResourceName()
    {
        if (info != null)
        {
            return info.fxName;
        }
        else
        {
            return string.Empty;
        }
    }
    public Vector3 GetPosition()
    {
        // The config's effectTarget is compared with the lowercased enum name; "source" anchors
        // the effect at the source position, and any other value anchors it at the target
        // position, with the config offset added in both cases.
        return info.effectTarget == EffectInfo.EffectTarget.SOURCE.ToString().ToLower() ? marchPosition + info.GetOffSet(): targetPosition + info.GetOffSet();
    }
    public float GetDuration()
    {
        return info.duration;
    }
}
