/*
 * Wall building controller. It adds a wall-defense action to the circle menu after the base
 * buttons. It keeps a reference to a descendant named Crack, which is looked up again on every
 * level change. It reports itself as never idle, so BuildingHintManager's idle check always skips
 * walls.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;public class BuildingControllerWall : BuildingControllerNew
{
    public Transform crack;
    public BuildingControllerWall()
	{

	}
	//----------------------------------------------------------
	public override void AddActionButton(ref List<CityCircleBtnPara> ftl)
	{
		base.AddActionButton(ref ftl);

		CityCircleBtnPara wallDefense = new CityCircleBtnPara(AtlasType.Gui_2, "icon_defend", "id_wall_defense", new EventDelegate(new EventDelegate.Callback(CitadelSystem.inst.OnWallDefensePressed)));
		ftl.Add(wallDefense);
	}

    //----------------------------------------------------------
    public override void SetLevel(int value, bool loadanim = true)
    {
        base.SetLevel(value, loadanim);
        // Looked up after the base call, so the search covers the hierarchy as it stands once the
        // new level is set. crack is null when no such descendant exists.
        crack = FindGameObject(transform, "Crack");
    }

    /// <summary>
    /// Depth-first, pre-order search: the root itself is tested first, then each child subtree in
    /// index order, and the first match wins. Returns null when nothing matches.
    /// </summary>
    private static Transform FindGameObject(Transform root, string name)
    {
        if (root.gameObject.name == name)
        {
            return root;
        }
        for (int i = 0, count = root.childCount; i < count; ++i)
        {
            Transform t = root.GetChild(i);
            Transform result = FindGameObject(t, name);
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }

    //-----------------------------------------------------------------
    public override bool IsIdleState()
    {
        return false;
    }
}
