/*
 * Base node of a behaviour tree, holding a name, a parent link and the status of its last run;
 * Execute does nothing here, subclasses set Status, and Reset returns it to NotExecuted.
 */
using UnityEngine;

public class BTNode
{
    public enum NodeStatus
    {
        NotExecuted,
        Running,
        Success,
        Failure,
    };

    private NodeStatus _status = NodeStatus.NotExecuted;

    private BTNode _parent = null;

    private string _nodeName = string.Empty;

    public NodeStatus Status
    {
        get { return _status; }
        set { _status = value; }
    }

    public string NodeName
    {
        get
        { return _nodeName; }
        set { _nodeName = value; }
    }

    public BTNode Parent
    {
        get
        { return _parent; }
        set { _parent = value; }
    }

    public virtual void Execute() {}

    public virtual BTNode Clone()
    {
        // Shallow copy: the clone shares the same parent reference.
        BTNode newNode = new BTNode();
        newNode._nodeName = _nodeName;
        newNode._status = _status;
        newNode._parent = _parent;

        return newNode;
    }

    public virtual void Reset()
    {
        _status = NodeStatus.NotExecuted;
    }
}
