/*
 * Death state of the monster state machine: it plays the Death clip once on entry and has no
 * transitions out, so the monster stays here.
 */
using System.Collections;

public class MonsterStateDeath : IState
{
    private MonsterAnimEvent _controller;

    public MonsterStateDeath(MonsterAnimEvent controller)
    {
        this._controller = controller;
    }

    /// <summary>
    /// The key is the type name, used as this state's lookup key.
    /// </summary>
    public string Key
    {
        get
        {
            return typeof(MonsterStateDeath).ToString();
        }
    }

    public Hashtable Data
    {
        get;
        set;
    }

    public void OnEnter()
    {
        // Layer 0 is checked so an already playing Death clip is not restarted.
        if (!this._controller.Animator.GetCurrentAnimatorStateInfo(0).IsName("Death"))
            this._controller.Animator.CrossFadeInFixedTime("Death", 0.01f);
    }

    public void OnExit()
    {
    }

    /// <summary>
    /// An empty process step leaves the state machine in Death indefinitely.
    /// </summary>
    public void OnProcess()
    {
    }

    public void Dispose()
    {
    }
}
