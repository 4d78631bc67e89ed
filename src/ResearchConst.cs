using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Constants of the research trees: the localization key prefix of each tree (by its number
/// from 1, at index number - 1) and the four directions a line of a tree runs from a joint,
/// ordered so that opposite directions stand two apart.
/// </summary>
public static class ResearchConst
{
    public class TreeKeyPrefixes
    {
        public string this[int index]
        {
            get { return "research_tree_" + (index + 1) + "_"; }
        }
    }

    public static readonly TreeKeyPrefixes RESEARCH_TREE_KEY_PREFIXS = new TreeKeyPrefixes();

    public static readonly List<Vector2> Direction = new List<Vector2>
    {
        new Vector2(0, 1),
        new Vector2(1, 0),
        new Vector2(0, -1),
        new Vector2(-1, 0),
    };
}
