/*
 * Test component that builds an attack effect using the asset "fire" on both source and target at
 * event ID 10, and plays or stops it on the assigned views.
 */
using UnityEngine;

public class SkillEffectTest : MonoBehaviour
{
    public DragonView source;

    public IVfxTarget target;

    private SkillEffectPlayer _player = null;

    void Start()
    {

    }

    private void Play()
    {
        SkillEffectData data = new SkillEffectData();
        data.animation = "attack";
        data.sourceVfx = "fire";
        data.sourceEventId = 10;
        data.targetVfx = "fire";
        data.targetEventId = 10;
        _player = new SkillEffectPlayer();
        _player.SetData(data);
        _player.Play(source, target);
    }

    private void Stop()
    {
        _player.Stop();
    }
}
