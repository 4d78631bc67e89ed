/*
 * Attack state of the monster state machine: it plays the Attack clip while the controller reports
 * an attacker, then hands control back to MonsterStateIdle, which returns here when an attacker
 * appears again.
 */
using System.Collections;

public class MonsterStateAttack : IState
{
    private MonsterAnimEvent _controller;

    public MonsterStateAttack(MonsterAnimEvent controller)
    {
        this._controller = controller;
    }

    /// <summary>
    /// The key is the type name, the same string MonsterStateIdle passes to SetState.
    /// </summary>
    public string Key
    {
        get
        {
            return typeof(MonsterStateAttack).ToString();
        }
    }

    public Hashtable Data
    {
        get;
        set;
    }

    public void OnEnter()
    {
        // Checking layer 0 first keeps an Attack clip that is already playing from being
        // restarted.
        if (!this._controller.Animator.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
            this._controller.Animator.CrossFadeInFixedTime("Attack", 0.01f);
    }

    public void OnExit()
    {
    }

    public void OnProcess()
    {
        // Each process tick stays in Attack while HasAttacker is true; otherwise it switches to
        // Idle with no data.
        if (this._controller.HasAttacker)
            return;
        this._controller.StateMachine.SetState(typeof(MonsterStateIdle).ToString(), null);
    }

    public void Dispose()
    {
    }
}
