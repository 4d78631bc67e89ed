/*
 * Holds states registered by key and one current state, forwarding Process to it. SetState calls
 * OnExit on the old state and OnEnter on the new one, with optional data applied in between.
 * ResetState only replaces a registered state's Data. While Locked is true, both calls are
 * ignored. Dispose exits the current state, disposes every registered state and drops the table.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class StateMachine {
    // when loadlevel change, no state switch
    public bool Locked;

    private IState _current;
    private Dictionary<string, IState> _states;

    public StateMachine () {
        _current = null;
        _states = new Dictionary<string, IState> ();
    }

    public void Process () {
        if (_current != null) {
            _current.OnProcess ();
        }
    }

    public void Dispose () {
        if (_current != null) {
            _current.OnExit ();
        }
        if (_states != null) {
            foreach (var kvp in _states) {
                kvp.Value.Dispose ();
            }
            _states.Clear ();
            _states = null;
        }
        _current = null;

        Locked = false;
    }

    public void AddState (IState state) {
        // Null states and duplicate keys are ignored, so the first state registered under a key is
        // kept.
        if (state != null && !_states.ContainsKey (state.Key)) {
            _states.Add (state.Key, state);
        }
    }

    #region setState
    public void SetState (IState state, Hashtable data = null) {
        if (state != null) {
            SetState (state.Key, data);
        }
    }

    public void SetState (string key, Hashtable data = null) {
        if (Locked) {
            return;
        }
        #region SINGLE
        // Unknown keys are ignored without any exit or enter.
        if (!_states.ContainsKey (key)) {
            return;
        }
        IState newState = _states[key];
        #endregion

        //suspend old
        if (_current != null) {
            // Requesting the current key again neither re-enters the state nor applies the new
            // data.
            if (_current.Key == key) {
                return;
            }
            _current.OnExit ();
        }
        //init new
        _current = newState;
        // Null data leaves the state's previous Data in place. Data is assigned before OnEnter, so
        // the state can read it while entering.
        if (data != null) {
            _current.Data = data;
        }
        _current.OnEnter ();
    }

    public void ResetState (IState state, Hashtable data) {
        if (state != null) {
            ResetState (state.Key, data);
        }
    }

    public void ResetState (string key, Hashtable data) {
        if (Locked) {
            return;
        }
        #region SINGLE
        if (!_states.ContainsKey (key)) {
            return;
        }
        IState newState = _states[key];
        #endregion

        if (newState != null) {
            // Sets Data directly, even when it is null, without calling OnExit or OnEnter.
            newState.Data = data;
        }
    }
    #endregion

    public IState CurrState {
        get {
            return _current;
        }
    }
}
