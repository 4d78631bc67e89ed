/*
 * Base for nodes with ordered children; subclasses decide how Execute walks them.
 */
using UnityEngine;
using System.Collections.Generic;

public class BTNodeContainer : BTNode
{
    protected List<BTNode> _children = new List<BTNode>();

    public void AddNode(BTNode node)
    {
        // Adding a node already present moves it to the end, so each child appears once.
        if (HasNode(node))
        {
            RemoveNode(node);
        }

        _children.Add(node);
    }

    public bool HasNode(BTNode node)
    {
        return _children.Contains(node);
    }

    public void RemoveNode(BTNode node)
    {
        if (HasNode(node))
        {
            _children.Remove(node);
        }
    }

    public override void Reset()
    {
        for(int i = 0; i < _children.Count; i++)
        {
            // Children are reset before the container itself.
            _children[i].Reset();
        }

        base.Reset();
    }
}
