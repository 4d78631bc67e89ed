/*
 * Plays or stops every legacy Animation found under this object, including inactive children,
 * after running the VfxBase behaviour for Play or Stop.
 */
using UnityEngine;

public class AnimationVFX : VfxBase
{
    private Animation[] _animations;
    
    public override void Play(Transform target)
    {
        base.Play(target);
        
        InitOnce();
        
        for (int i = 0; i < _animations.Length; i++)
        {
            _animations[i].Play(PlayMode.StopAll);
        }
    }
    
    public override void Stop()
    {
        base.Stop();
        
        InitOnce();
        
        for (int i = 0; i < _animations.Length; i++)
        {
            _animations[i].Stop();
        }
    }
    
    private void InitOnce()
    {
        // Components are gathered once on first use; any added to the hierarchy later are not
        // picked up.
        if (_animations == null)
        {            
            _animations = GetComponentsInChildren<Animation>(true);
        }
    }
}
