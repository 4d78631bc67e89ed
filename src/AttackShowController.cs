/*
 * Runs the troop groups placed under a battle-show board: PlayAction starts each child troop
 * controller's BeginMove coroutine, and Dispose releases their models and disables them.
 */
using UnityEngine;

/// <summary>
/// 这个类，负责控制所有需要播放动画的物体
/// </summary>
public class AttackShowController : MonoBehaviour
{
    /// <summary>
    /// 特写镜头
    /// </summary>
    public Camera cinematicCamera;
    /// <summary>
    /// 战斗进行的时间
    /// </summary>
    public float battletime = 10f;

    public void PlayAction(int action)
    {
        BeginAttack();
    }

    #region 自由战场用的功能代码 每个物体

    /*让所有兵团开战*/
    private void BeginAttack()
    {
        var torts = GetComponentsInChildren<AttackShowTroopController>();
        foreach (var tort in torts)
        {
            // The coroutine runs on the troop component, so the StopAllCoroutines in Dispose,
            // which acts on this board, does not reach it.
            tort.StartCoroutine(tort.BeginMove());
        }
    }

    public void Dispose()
    {
        var torts = GetComponentsInChildren<AttackShowTroopController>();
        foreach (var tort in torts)
        {
            tort.ReleaseTroops();
            tort.enabled = false;
        }
        StopAllCoroutines();
    }
    #endregion
}
