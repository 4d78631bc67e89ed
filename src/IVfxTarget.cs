/*
 * Effect anchor that exposes a model transform and named dummy points looked up by key.
 */
using UnityEngine;

public interface IVfxTarget {
    /** 
     * @ 获取模型transform对象
     */
    Transform transform { get; }

    /** 
     * @ 根据根据 Key，获取Transform对象
     */
    Transform GetDummyPoint(string key);
}
