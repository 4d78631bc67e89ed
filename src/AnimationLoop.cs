/*
 * Replays the Animator state it is attached to a set number of times, then moves on to the next
 * state named "State" plus a number. After the last numbered state that exists it wraps back to
 * "State1", and it stops the Animator when the current state has none of these names. The pass
 * counter lives on this behaviour and is reset at each hand-off.
 */
using UnityEngine;

/// <summary>
/// 只支持2D动画播放
/// </summary>
public class AnimationLoop: StateMachineBehaviour {
    /// <summary>
    /// 循环次数
    /// </summary>
    public int loopTime;
    /// <summary>
    /// 当前循环次数
    /// </summary>
    int curLoopTime = 0;
    float backTime = 0.9999f;
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        float normalizedTime = stateInfo.normalizedTime;
        // This fires once per pass, just before the end, because replaying from time 0 drops
        // normalizedTime below the threshold again. With loopTime 3, passes 1 and 2 replay and
        // pass 3 moves on; with loopTime 1 or less it moves on after the first pass.
        if (normalizedTime > backTime)
        {
            curLoopTime++;
            if (curLoopTime <= loopTime - 1)
            {
                animator.Play(stateInfo.nameHash, layerIndex, 0);
            }
            else
            {
                curLoopTime = 0;
                string nextAnimStateName = GetNextStateName(animator, stateInfo, layerIndex);

                if (nextAnimStateName != null)
                {
                    animator.Play(nextAnimStateName, layerIndex, 0);
                }
                else
                {
                    animator.Stop();
                }
            }
        }
    }
    /// <summary>
    /// HACK:只支持上限30个
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="stateInfo"></param>
    /// <param name="layerIndex"></param>
    /// <returns></returns>
    private string GetNextStateName(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Only State1 to State29 are recognized as the current state, and State29 can lead to
        // State30. If the next number has no state on this layer the result is "State1", so State4
        // without State5 returns State1. A null result means the current state matches none of
        // these names.
        for (int i = 1; i < 30; i++)
        {
            string stateName = "State" + (i);
            if (stateInfo.IsName(stateName))
            {
                string nextAnimName = "State" + (i + 1);
                int id = Animator.StringToHash(nextAnimName);
                bool hasState = animator.HasState(layerIndex, id);
                if (hasState)
                {
                    return nextAnimName;
                }
                return "State1";
            }
        }
        return null;
    }
}
