/*
 * Leaf node that runs a handler with a fixed parameter and reports success.
 */
using UnityEngine;
using System;

public class BTNodeAction : BTNode
{
    private Action<object> _handler;

    private object _param;

    public BTNodeAction(Action<object> executeHandler, object param)
    {
        _handler = executeHandler;
        _param = param;
    }

    public override void Execute()
    {
        // Status is set before the handler runs, so it already reads Success inside the handler.
        Status = NodeStatus.Success;
        if (_handler != null)
        {
            _handler(_param);
        }
    }
}
