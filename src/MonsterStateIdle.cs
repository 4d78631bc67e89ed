/*
 * Idle state of the monster state machine: it plays the Idle clip and, on each process tick, moves
 * to MonsterStateAttack once the controller reports an attacker.
 */
using System.Collections;

public class MonsterStateIdle : IState
{
    private MonsterAnimEvent _controller;

    public MonsterStateIdle(MonsterAnimEvent controller)
    {
        this._controller = controller;
    }

    /// <summary>
    /// The key is the type name, matching what MonsterStateAttack passes when it returns to Idle.
    /// </summary>
    public string Key
    {
        get
        {
            return typeof(MonsterStateIdle).ToString();
        }
    }

    public Hashtable Data
    {
        get;
        set;
    }

    public void OnEnter()
    {
        // Layer 0 is checked so an Idle clip that is already playing is not restarted.
        if (!this._controller.Animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            this._controller.Animator.CrossFadeInFixedTime("Idle", 0.01f);
    }

    public void OnExit()
    {
    }

    public void OnProcess()
    {
        // With no attacker the state stays Idle; otherwise it switches to Attack with null data.
        if (!this._controller.HasAttacker)
            return;
        this._controller.StateMachine.SetState(typeof(MonsterStateAttack).ToString(), null);
    }

    public void Dispose()
    {
    }
}
