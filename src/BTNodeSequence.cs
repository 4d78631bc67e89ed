/*
 * Runs children in order until one fails; a child left Running counts as passing, and no children
 * reports Success.
 */
using UnityEngine;

public class BTNodeSequence : BTNodeContainer
{
    public override void Execute()
    {
        Status = NodeStatus.Running;
        for (int i = 0; i < _children.Count; i++)
        {
            _children[i].Execute();

            if (_children[i].Status == NodeStatus.Failure)
            {
                Status = NodeStatus.Failure;

                break;
            }
        }

        // All children success
        if (Status == NodeStatus.Running)
        {
            Status = NodeStatus.Success;
        }
    }
}
