/*
 * Leaf node whose status is the result of a predicate called with a fixed parameter.
 */
using UnityEngine;

public class BTNodeCondition : BTNode
{
    public delegate bool ConditionFunc(object param);

    private ConditionFunc _check;

    private object _param;

    public BTNodeCondition(ConditionFunc func, object param)
    {
        _check = func;
        _param = param;
    }

    public override BTNode Clone()
    {
        // Overridden so the clone keeps the predicate and parameter, which the base Clone would
        // not copy.
        BTNodeCondition newNode = new BTNodeCondition(_check, _param);
        newNode.Parent = Parent;
        newNode.NodeName = NodeName;
        newNode.Status = Status;

        return newNode;
    }

    public override void Execute()
    {
        Status = NodeStatus.Running;

        if(_check != null)
        {
            Status = _check(_param) ? NodeStatus.Success : NodeStatus.Failure;
        }
        else
        {
            // With no predicate the condition passes.
            Status = NodeStatus.Success;
        }
    }
}
