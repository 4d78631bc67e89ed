using System;
using UnityEngine;

/// <summary>
/// A marker on the battle HUD for a talent skill that fired: it shows the skill's icon for
/// lifeTime seconds, then removes itself and runs OnDestroy.
/// </summary>
public class KillStackItem : MonoBehaviour
{
    public UITexture icon;
    public float lifeTime = 2f;

    /// <summary>
    /// Run once the marker has removed itself.
    /// </summary>
    public Action OnDestroy;

    private float _endTime = -1f;

    public void SetData(int talentSkillId)
    {
        DragonKnightTalentInfo info = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(talentSkillId);
        if (info != null && icon != null)
            BuilderFactory.Instance.HandyBuild(icon, info.imagePath, null, true, false, string.Empty);
        _endTime = Time.time + lifeTime;
    }

    private void Update()
    {
        if (_endTime < 0f || Time.time < _endTime)
            return;
        _endTime = -1f;
        Action callback = OnDestroy;
        OnDestroy = null;
        Destroy(gameObject);
        if (callback != null)
            callback();
    }
}
