using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The view of a marching army: one formation per kind of troop (and one for the dragon),
/// placed one behind the other along the march line, the dragon at the head. The formations load
/// their unit models themselves, so the view has no model of its own.
/// </summary>
public class ArmyView : MarchView
{
    /// <summary>
    /// How detailed the units are drawn; a formation only ever raises it.
    /// </summary>
    public enum LODLEVEL
    {
        none,
        low,
        high,
    }

    /// <summary>
    /// The gap left between two formations on the march line.
    /// </summary>
    private const float FORMATION_GAP = 0.1f;

    /// <summary>
    /// The order of the formations from the head of the column.
    /// </summary>
    private static readonly MarchViewControler.TroopViewType[] COLUMN_ORDER = new MarchViewControler.TroopViewType[]
    {
        MarchViewControler.TroopViewType.class_dragon,
        MarchViewControler.TroopViewType.class_darkKnight_1,
        MarchViewControler.TroopViewType.class_darkKnight_2,
        MarchViewControler.TroopViewType.class_darkKnight_3,
        MarchViewControler.TroopViewType.class_cavalry,
        MarchViewControler.TroopViewType.class_infantry,
        MarchViewControler.TroopViewType.class_ranged,
        MarchViewControler.TroopViewType.class_artyfar,
    };

    private Dictionary<MarchViewControler.TroopViewType, ArmyFormation> _formations = new Dictionary<MarchViewControler.TroopViewType, ArmyFormation>();

    public override void CreateModel(Action callback)
    {
        this._trans = base.transform;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Lays out a formation for each kind of troop the march carries and gives back the length
    /// of the whole column. The callback runs once every formation has its models.
    /// </summary>
    public override float Setup(MarchViewControler.Data troopData, bool setImd, Action callback = null)
    {
        this.data = troopData;
        Dictionary<MarchViewControler.TroopViewType, int> counts = CountTroops(troopData);

        List<ArmyFormation.Param> columns = new List<ArmyFormation.Param>();
        float deltaPos = 0f;
        for (int i = 0; i < COLUMN_ORDER.Length; i++)
        {
            int count;
            if (!counts.TryGetValue(COLUMN_ORDER[i], out count) || count <= 0)
            {
                continue;
            }
            ArmyFormation.Param param = new ArmyFormation.Param();
            param.type = COLUMN_ORDER[i];
            param.troopsCount = count;
            param.setImd = setImd;
            if (param.type == MarchViewControler.TroopViewType.class_dragon && troopData.marchData != null && troopData.marchData.dragon != null)
            {
                param.dragonLevel = troopData.marchData.dragon.level;
                param.dragonTendency = (DB.DragonData.Tendency)(int)troopData.marchData.dragon.tendency;
            }
            columns.Add(param);
        }

        // Formations no longer in the march are dropped.
        List<MarchViewControler.TroopViewType> unused = new List<MarchViewControler.TroopViewType>(_formations.Keys);
        for (int i = 0; i < columns.Count; i++)
        {
            unused.Remove(columns[i].type);
        }
        for (int i = 0; i < unused.Count; i++)
        {
            ArmyFormation formation = _formations[unused[i]];
            formation.Dispose();
            Destroy(formation.gameObject);
            _formations.Remove(unused[i]);
        }

        int pending = columns.Count;
        Action onLoaded = delegate
        {
            pending--;
            if (pending == 0)
            {
                SetLOD(LODLEVEL.high);
                if (callback != null)
                {
                    callback();
                }
            }
        };
        if (pending == 0 && callback != null)
        {
            callback();
        }
        for (int i = 0; i < columns.Count; i++)
        {
            ArmyFormation.Param param = columns[i];
            param.deltaPos = deltaPos;
            float length = GetFormation(param.type).SetUnits(param, onLoaded);
            deltaPos += length + FORMATION_GAP;
        }
        return Mathf.Max(deltaPos - FORMATION_GAP, 0f);
    }

    /// <summary>
    /// The number of troops of each kind: units by their class, and the dragon as one when it
    /// marches along.
    /// </summary>
    private static Dictionary<MarchViewControler.TroopViewType, int> CountTroops(MarchViewControler.Data troopData)
    {
        Dictionary<MarchViewControler.TroopViewType, int> counts = new Dictionary<MarchViewControler.TroopViewType, int>();
        if (troopData.troops != null && troopData.troops.troops != null)
        {
            foreach (Unit unit in troopData.troops.troops.Values)
            {
                if (unit.Definition == null)
                {
                    continue;
                }
                MarchViewControler.TroopViewType type = MarchViewControler.ChangeToTroopViewType(unit.Definition.Troop_Class_ID);
                int count;
                counts.TryGetValue(type, out count);
                counts[type] = count + unit.Count;
            }
        }
        bool withDragon = troopData.isDragonIn || (troopData.marchData != null && troopData.marchData.dragon != null && troopData.marchData.dragon.isDragonIn);
        if (withDragon)
        {
            counts[MarchViewControler.TroopViewType.class_dragon] = 1;
        }
        return counts;
    }

    private ArmyFormation GetFormation(MarchViewControler.TroopViewType type)
    {
        ArmyFormation formation;
        if (!_formations.TryGetValue(type, out formation))
        {
            GameObject go = new GameObject(type.ToString());
            go.transform.parent = base.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            formation = go.AddComponent<ArmyFormation>();
            _formations.Add(type, formation);
        }
        return formation;
    }

    private void SetLOD(LODLEVEL lod)
    {
        foreach (ArmyFormation formation in _formations.Values)
        {
            formation.SetLOD(lod);
        }
    }

    public override void Show()
    {
        foreach (ArmyFormation formation in _formations.Values)
        {
            formation.Show();
        }
    }

    public override void Hide()
    {
        foreach (ArmyFormation formation in _formations.Values)
        {
            formation.Hide();
        }
    }

    /// <summary>
    /// The second argument is the army's speed, which paces the units appearing line by line.
    /// </summary>
    public override void FadeIn(Vector3 showPosition, float delayTime = 0f, bool isDisplayByLine = true)
    {
        foreach (ArmyFormation formation in _formations.Values)
        {
            formation.FadeIn(delayTime, showPosition, isDisplayByLine);
        }
    }

    public override void FadeOut(float delayTime = 0f, bool isDisplayByLine = true)
    {
        foreach (ArmyFormation formation in _formations.Values)
        {
            formation.FadeOut(delayTime, isDisplayByLine);
        }
    }

    public override void Rotate(Vector3 dir)
    {
        foreach (ArmyFormation formation in _formations.Values)
        {
            formation.Rotate(dir, true);
        }
    }

    public override void Move()
    {
        foreach (ArmyFormation formation in _formations.Values)
        {
            formation.Move();
        }
    }

    public override void EndMove()
    {
    }

    public override void Action(int actionIndex, Vector3 deltaPos, float radius = 1f)
    {
        foreach (ArmyFormation formation in _formations.Values)
        {
            formation.Action(actionIndex, deltaPos, radius);
        }
    }

    public override void Dispose()
    {
        foreach (ArmyFormation formation in _formations.Values)
        {
            formation.Dispose();
        }
        base.Dispose();
    }
}
