using System;
using UnityEngine;

/// <summary>
/// A visual effect that can be played on a transform or on a binding point. It can also be paused,
/// resumed, stopped and reset.
/// </summary>
public interface IVfx {
    /** 
     * @ 特效的唯一ID，用于在特效生成过程中销毁特效对象 
     */
    long Guid { get; set; }
    /** 
     * @ 获取GameObject对象
     */
    GameObject gameObject { get; }
    /** 
     * @ 特效对象是否存活  false：Prewarm   true：播放 + 缓存
     */
    bool IsAlive { get; }
    /** 
     * @ 特效对象是否播放
     */
    bool IsPlaying { get; }

    /** 
     * @ 播放特效，通常用于向目标对象生成特效后，播放特效
     * @ target   : 目标对象
     */
    void Play(Transform target);

    /** 
     * @ 播放特效，通常用于向目标对象生成特效后，播放特效
     * @ target   : 目标绑定点
     */
    void Play(IVfxTarget target);

    /** 
     * @ 暂停特效的播放
     */
    void Pause();

    /** 
     * @ 继续特效的播放
     */
    void Resume();

    /**
     * @ 停止播放特效
     */
    void Stop();

    // 重置特效的所有信息
    void ResetSelf();
}
