/*
 * Drives a monster through attack, death and idle states and tracks the marches attacking it.
 * Start registers the three states and then calls Reset, which goes to idle and clears attackers.
 * Kill switches to death. Update advances the state machine once per frame. States are chosen by
 * the full type-name string of their class.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class MonsterAnimEvent : MonoBehaviour {

    void Start()
    {
        // Field initializers have already created _stateMachine, so states can be added here.
        _stateMachine.AddState(new MonsterStateAttack(this));
        _stateMachine.AddState(new MonsterStateDeath(this));
        _stateMachine.AddState(new MonsterStateIdle(this));
        Reset();
    }

    private Animator _animator;
    public Animator Animator
    {
        get
        {
            if (_animator == null)
            {
                // The Animator is looked up on first use and cached after that.
                _animator = gameObject.GetComponent<Animator>();
            }
            return _animator;
        }
    }

    public void Reset()
    {
        _stateMachine.SetState(typeof (MonsterStateIdle).ToString(), null);      
        _attackers.Clear();
        
    }

    private Dictionary<long,long> _attackers = new Dictionary<long, long>(); 
    public void AddAttacker(long marchId)
    {
        // Each march id is stored once; adding the same id again only overwrites it.
        _attackers[marchId] = marchId;
    }

    public void RemoveAttacker(long marchId)
    {
        // Removing an id that is not stored does nothing.
        _attackers.Remove(marchId);
    }

    public bool HasAttacker
    {
        get
        {
            return _attackers.Count > 0;
        }
    }


    private StateMachine _stateMachine = new StateMachine();
    public StateMachine StateMachine
    {
        get { return _stateMachine; }
    }

    public void Kill()
    {
        _stateMachine.SetState(typeof(MonsterStateDeath).ToString(), null);
    }

    void Update()
    {
        _stateMachine.Process();
    }
}
