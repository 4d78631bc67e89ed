/*
 * Previews a skill effect. CreateEnviorment loads a dragon view under this object as the source.
 * The Play methods build SkillEffectData from the inspector fields and run a SkillEffectPlayer
 * from that dragon either to this object, acting as the IVfxTarget, or to its position.
 * CreateEnviorment must run before either Play method, and StopSkillEffect needs a prior Play.
 */
using UnityEngine;

public class SkillEffectEditor : MonoBehaviour, IVfxTarget
{
    public string sourceVfxPath;
    public string targetVfxPath;

    public string dragonAssetPath = "Prefab/Dragon/dragon/demo_dragon";
    public string animtionName = "attack_common";
    public int souurceEventId = 1;
    public int targetEventId = 2;

    public float effectTime = -1;

    private DragonView _source;
    private SkillEffectPlayer _player;

    void OnEnable()
    {
    }

    void OnDisable()
    {

    }

    public void CreateEnviorment()
    {
        DragonViewData data = new DragonViewData();
        data.mainAsset = dragonAssetPath;
        data.color = Color.white;

        _source = new DragonView();
        _source.Mount(this.transform);
        _source.Load(data, true);
    }

    public void PlaySkillEffect()
    {
        SkillEffectData data = new SkillEffectData();
        data.animation = animtionName;
        data.sourceVfx = sourceVfxPath;
        data.sourceEventId = souurceEventId;
        data.targetVfx = targetVfxPath;
        data.targetEventId = targetEventId;
        data.time = effectTime;
        data.faceTarget = true;

        // Each play makes a new player and replaces _player, so StopSkillEffect reaches only the
        // latest one.
        _player = new SkillEffectPlayer();
        _player.SetData(data);
        _player.Play(_source, this);
        _player.OnEvent += this.OnSkillEffectEvent; 
    }

    public void PlaySkillEffectWithVector3()
    {
        SkillEffectData data = new SkillEffectData();
        data.animation = animtionName;
        data.sourceVfx = sourceVfxPath;
        data.sourceEventId = souurceEventId;
        data.targetVfx = targetVfxPath;
        data.targetEventId = targetEventId;
        data.time = effectTime;
        data.faceTarget = true;

        _player = new SkillEffectPlayer();
        _player.SetData(data);
        // Targets a fixed world position, taken when the call is made, rather than this object as
        // an IVfxTarget.
        _player.Play(_source, this.transform.position);
        _player.OnEvent += this.OnSkillEffectEvent; 
    }

    public void StopSkillEffect()
    {
        _player.OnEvent -= this.OnSkillEffectEvent; 
        _player.Stop(true);
    }

    private void OnSkillEffectEvent(SkillEffectEvent.Type type, object param)
    {
        // Only the end event is logged; other event types are ignored.
        if(type == SkillEffectEvent.Type.OnEnd)
        {
            Debug.Log("=====Skill Effect End=======");
        }
    }

    #region IVfxTarget implementation
    Transform IVfxTarget.transform
    {
        get
        {
            return base.transform;
        }
    }

    public Transform GetDummyPoint(string key)
    {
        // Returns this object's transform for every key, so all dummy points sit at its origin.
        return this.transform;
    }
    #endregion
}
