/*
 * Runs children in order until one succeeds; e.g. children Failure, Success, X report Success
 * without running X, and no children reports Failure.
 */
using UnityEngine;

public class BTNodeSelector : BTNodeContainer
{
    public override void Execute()
    {
        Status = NodeStatus.Running;
        for (int i = 0; i < _children.Count; i++)
        {
            _children[i].Execute();
            if (_children[i].Status == NodeStatus.Success)
            {
                Status = NodeStatus.Success;
                break;
            }
        }

        // All children fail
        if (Status == NodeStatus.Running)
        {
            Status = NodeStatus.Failure;
        }
    }
}
