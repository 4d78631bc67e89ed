/*
 * Builds and drives a block of troop models under this GameObject. SetUnits picks a per-type
 * ArmyFormationData and sizes the formation from the troop count. On its first call it loads one
 * prefab and clones it into the largest number of slots, enabling only as many as the current step
 * needs; later calls only toggle which slots are active. Rotate must follow SetUnits: it lays the
 * active units out in rows behind the origin facing the given direction, then passes each a render
 * value ordered by position. Attack, Move, Show, Hide, the fades, LOD and Dispose all walk the
 * same _unitViews array, whose slot x * columns + column matches row x of the formation data's
 * grids.
 */
using System;
using UnityEngine;

public class ArmyFormation : MonoBehaviour
{
    /// <summary>
    /// One slot per model, sized to formationData.maxUnitCount on the first SetUnits call and
    /// reused afterwards; slots stay null if the prefab load fails.
    /// </summary>
    ArmyUnitView[] _unitViews;
    /// <summary>
    /// 方向，x z
    /// </summary>
    private Vector3 _dir;
    /// <summary>
    /// 方向2维
    /// </summary>
    Vector2 _dir2 = new Vector2();

    /// <summary>
    /// Highest LOD level applied so far; SetLOD only accepts levels above it, so it never goes back
    /// down.
    /// </summary>
    private ArmyView.LODLEVEL curLod = ArmyView.LODLEVEL.none;

    /// <summary>
    /// Extra distance pushing every row back from the origin in Rotate, and the numerator of the
    /// hide delay in FadeOut; copied from Param in SetUnits.
    /// </summary>
    public float deltaPos { get; private set; }
    public float unitsLength { get; private set; }
    public MarchViewControler.TroopViewType type { get; private set; }

    public ArmyFormationData formationData { get; private set; }

    /// <summary>
    /// 方向 2维x y
    /// </summary>
    public Vector3 dir
    {
        get
        {
            return _dir;
        }
        private set
        {
            // Stores the unit vector, so a tiny input becomes zero as Unity's normalized does,
            // then hands it with _dir2 by ref to MarchViewControler.CalcVector3 to refresh the 2D
            // copy.
            _dir = value.normalized;
            MarchViewControler.CalcVector3(dir, ref _dir2);
        }
    }

    #region path
    /// <summary>
    /// Indexed by the integer value of the troop type in GetUnitModelOrg, so the order has to
    /// follow the listed troop types' values; unlisted types fall back to the first entry.
    /// </summary>
    string[] TroopViewPath = new string[]
    {
        "Prefab/TroopModels/Infantry",
        "Prefab/TroopModels/Archer",
        "Prefab/TroopModels/Dragon",
        "Prefab/TroopModels/Knight",
        "Prefab/TroopModels/Catapult" ,
        "Prefab/TroopModels/Fallen_knight_1",
        "Prefab/TroopModels/Fallen_knight_2",
        "Prefab/TroopModels/Fallen_knight_3"
    };

    #endregion

    #region setup

    public void Show()
    { 
        if (_unitViews != null)
        {
            for (int i = 0; i < _unitViews.Length; i++)
            {
                if (_unitViews[i] && _unitViews[i].gameObject.activeSelf)
                {
                    _unitViews[i].Show(0);
                }
            }
        }
    }
    /// <summary>
    /// 隐藏所有模型
    /// </summary>
    public void Hide()
    {
        if (_unitViews != null)
        {
            for (int i = 0; i < _unitViews.Length; i++)
            {
                if (_unitViews[i] && _unitViews[i].gameObject.activeSelf)
                {
                    _unitViews[i].Hide(0);
                }
            }
        }
    }

    /// <summary>
    /// Returns before SetUnits has run; with isDisplayByLine each active unit receives
    /// showPosition, otherwise 0, the same call Show makes.
    /// </summary>
    public void FadeIn(float ArmySpeed, Vector3 showPosition, bool isDisplayByLine = true)
    {
        if (formationData == null)
        {
            return;
        }

        if (_unitViews == null)
        {
            return;
        }

        for (int i = 0; i < _unitViews.Length; i++)
        {
            if (_unitViews[i] && _unitViews[i].gameObject.activeSelf)
            {
                if (isDisplayByLine)
                {
                    _unitViews[i].Show(showPosition);
                }
                else
                {
                    _unitViews[i].Show(0);
                }
            }
        }
    }

    /// <summary>
    /// Each active unit gets a delay of deltaPos / ArmySpeed when isDisplayByLine is set, e.g.
    /// deltaPos 2 at speed 4 gives 0.5; a speed of zero or less gives 0 instead of dividing. It
    /// reads formationData and _unitViews without null checks, so SetUnits must have run and its
    /// models exist first.
    /// </summary>
    public void FadeOut(float ArmySpeed, bool isDisplayByLine = true)
    {
        for (int x = 0; x < formationData.curUnitFormation_x; x++)
        {
            for (int y = 0; y < formationData.curUnitFormation_y; y++)
            {
                if (_unitViews[x * formationData.curUnitFormation_y + y] && _unitViews[x * formationData.curUnitFormation_y + y].gameObject.activeSelf)
                {
                    _unitViews[x * formationData.curUnitFormation_y + y].Hide(isDisplayByLine && ArmySpeed > 0 ? deltaPos / ArmySpeed : 0);
                }
            }
        }
    }
    /// <summary>
    /// 设置兵种模型
    /// </summary>
    /// <param name="param">模型类型，带兵数</param>
    /// <param name="callback">模型加载完成回调</param>
    /// <returns>队列长，左右边缘</returns>
    public float SetUnits(Param param, Action callback = null)
    {
        param.Show();
        deltaPos = param.deltaPos;
        formationData = _CreateArmyFormationData(param.type);		// 队列数据
        unitsLength = formationData.SetData(param.type, param.troopsCount);	// 队列长度
        type = param.type;

        // unit view
        if (_unitViews == null)
        {
            // First call only: the array is sized to maxUnitCount, the model count of the largest
            // step, so later calls with more troops reuse it.
            _unitViews = new ArmyUnitView[formationData.maxUnitCount];
            // The lambda runs once the prefab has loaded and reads the formationData and type
            // fields at that moment; if the load fails it never runs, leaving every slot null and
            // the callback uncalled.
            GetUnitModelOrg(param.type, (orgObject) =>
            {
                ArmyUnitView.Param viewParam = new ArmyUnitView.Param();
                viewParam.parentTrans = this.transform;
                // Dragon level and tendency are copied only for the dragon type; other types leave
                // them unset on viewParam.
                if (type == MarchViewControler.TroopViewType.class_dragon)
                {
                    viewParam.dragonLevel = param.dragonLevel;
                    viewParam.dragonTendency = param.dragonTendency;
                }

                for (int i = 0; i < formationData.maxUnitCount; i++)
                {
                    GameObject obj = GameObject.Instantiate(orgObject) as GameObject;
                    obj.transform.parent = this.transform;
                    obj.transform.localPosition = Vector3.zero;
                    // Names are numbered from 100, e.g. slot 0 of infantry becomes
                    // troop_class_infantry_100.
                    obj.name = string.Format("troop_{0}_{1}", param.type.ToString(), 100 + i);
                    _unitViews[i] = obj.GetComponent<ArmyUnitView>();

                    _unitViews[i].Setup(formationData, viewParam);						// 模型状态
                }

                // Every slot is created and set up, but only the first curUnitCount stay active;
                // the rest wait for a later SetUnits with more troops.
                for (int i = 0; i < formationData.maxUnitCount; i++)
                {
                    _unitViews[i].gameObject.SetActive(i < formationData.curUnitCount);	// 显示隐藏
                }

                if (callback != null)
                {
                    callback();
                }
            });
        }
        else
        {
            // Reuse path: only activation changes, so a new troop type neither reloads nor
            // replaces the models; the bound on _unitViews.Length guards against a maxUnitCount
            // larger than the array.
            for (int i = 0; i < formationData.maxUnitCount && i < _unitViews.Length; i++)
            {
                if (null != _unitViews[i])
                {
                    _unitViews[i].gameObject.SetActive(i < formationData.curUnitCount);	// 显示隐藏
                }
            }

            if (callback != null)
            {
                callback();
            }
        }

        // Returned without waiting for the models, which on the first call may not exist yet.
        return unitsLength;
    }

    /// <summary>
    /// 只刷模型
    /// </summary>
    public void ClearUnitsImd(MarchViewControler.TroopViewType inType)
    {
        // Runs SetUnits with zero troops: SetData then settles on step 0 for non-negative
        // thresholds and a length of 0, so the units of step 0 stay active.
        type = inType;
        Param param = new Param();
        param.type = inType;
        param.troopsCount = 0;
        param.deltaPos = 0;
        SetUnits(param);
    }

    /// <summary>
    /// Maps each troop type to the formation data subclass holding its config table and attack
    /// layout; the three dark knight types share one, and any other type gets the base table.
    /// </summary>
    private ArmyFormationData _CreateArmyFormationData(MarchViewControler.TroopViewType inType)
    {
        switch (inType)
        {
            case MarchViewControler.TroopViewType.class_infantry:
                return new ArmyFormationData_Infantry();
            case MarchViewControler.TroopViewType.class_ranged:
                return new ArmyFormationData_Ranged();
            case MarchViewControler.TroopViewType.class_cavalry:
                return new ArmyFormationData_Cavalry();
            case MarchViewControler.TroopViewType.class_artyfar:
                return new ArmyFormationData_ArtyFar();
            case MarchViewControler.TroopViewType.class_dragon:
                return new ArmyFormationData_Dragon();
            case MarchViewControler.TroopViewType.class_darkKnight_1:
            case MarchViewControler.TroopViewType.class_darkKnight_2:
            case MarchViewControler.TroopViewType.class_darkKnight_3:
                return new ArmyFormationData_DarkKnight();		// 军队行军线参数2016.8.27
            default:
                return new ArmyFormationData();
        }
    }

    /// <summary>
    /// Listed types load the path at their own index, anything else loads the first path;
    /// UnLoadAsset runs after the callback has cloned the loaded object, and also when the load
    /// failed.
    /// </summary>
    private void GetUnitModelOrg(MarchViewControler.TroopViewType type, Action<UnityEngine.Object> callback = null)
    { 
        switch (type)
        {
            case MarchViewControler.TroopViewType.class_infantry:
            case MarchViewControler.TroopViewType.class_ranged:
            case MarchViewControler.TroopViewType.class_dragon:
            case MarchViewControler.TroopViewType.class_cavalry:
            case MarchViewControler.TroopViewType.class_artyfar:
            case MarchViewControler.TroopViewType.class_darkKnight_1:
            case MarchViewControler.TroopViewType.class_darkKnight_2:
            case MarchViewControler.TroopViewType.class_darkKnight_3:
                AssetManager.Instance.LoadAsync(TroopViewPath[(int)type], (obj, ret) =>
                {
                    if (ret && callback != null && null != this)    // 检测是否被销毁
                    {
                        callback(obj);
                    }
                    AssetManager.Instance.UnLoadAsset(TroopViewPath[(int)type]);
                });
                break;
            default:
                AssetManager.Instance.LoadAsync(TroopViewPath[0], (obj, ret) =>
                { 
                    if (ret && callback != null && null != this)    // 检测是否被销毁
                    {
                        callback(obj);
                    }
                    AssetManager.Instance.UnLoadAsset(TroopViewPath[0]);
                });
                break;
        }
    }

    #endregion

    #region logic

    /// <summary>
    /// 朝向方向旋转
    /// </summary>
    /// <param name="inDir">方向 xz</param>
    public void Rotate(Vector3 inDir, bool setImd)
    {
        if (_unitViews == null)
        {
            return;
        }

        dir = inDir;		// 此接口中调整部队朝向，其他地方调用dir时不应该改变_dir;单位向量
        // Rows are laid out in the x-y plane: z is dropped and normal_Y is the direction turned a
        // quarter turn clockwise, e.g. (0, 1) gives (1, 0).
        Vector3 normal = inDir;
        normal.z = 0;
        normal = normal.normalized;
        Vector3 normal_Y = new Vector3();		// 垂直方向 x , y 
        normal_Y.x = normal.y;
        normal_Y.y = -normal.x;

        // Columns use odd offsets y = -(Y-1) to Y-1 in steps of 2, times halfWidth / Y, e.g. 4
        // columns and halfWidth 1 give -0.75, -0.25, 0.25, 0.75, staying inside plus or minus
        // halfWidth.
        float lineStep = formationData.formationHalfWidth / formationData.curUnitFormation_y;
        int unitIndex = 0;

        Vector3 startPos = Vector3.zero;

        for (int x = 0; x < formationData.curUnitFormation_x; x++)
        {
            for (int y = -formationData.curUnitFormation_y + 1; y < formationData.curUnitFormation_y; y += 2)
            {
                if (_unitViews[unitIndex] && _unitViews[unitIndex].gameObject.activeSelf)
                {
                    // Row x sits deltaPos + unitHeadLineStep + x * unitLineStep behind the origin,
                    // opposite the facing direction.
                    startPos = -(deltaPos + formationData.unitHeadLineStep + x * formationData.unitLineStep) * normal + y * lineStep * normal_Y;

                    // 设置姿态位置
                    SetUnitModel(_unitViews[unitIndex], inDir, startPos, setImd);
                }
                // Counted for inactive slots too, so the index stays x * columns + column and
                // matches FadeOut and the attack layouts.
                unitIndex++;
            }
        }

        // sort;
        int[] indexs = new int[formationData.curUnitCount];
        for (int j = 0; j < formationData.curUnitCount; j++)
        {
            indexs[j] = j;
        }

        // Exchange sort that puts the index with the largest local y first, ties going to the
        // larger x; after pass a, position a holds the maximum of the rest. Null slots are skipped
        // when compared.
        for (int a = 0; a < indexs.Length; a++)
        {
            for (int b = a; b < indexs.Length; b++)
            {
                if (null == _unitViews[indexs[b]] || null == _unitViews[indexs[a]])
                {
                    continue;
                }

                if (_unitViews[indexs[b]].transform.localPosition.y > _unitViews[indexs[a]].transform.localPosition.y
                    || (_unitViews[indexs[b]].transform.localPosition.y == _unitViews[indexs[a]].transform.localPosition.y && _unitViews[indexs[b]].transform.localPosition.x > _unitViews[indexs[a]].transform.localPosition.x))
                {
                    int index = indexs[a];
                    indexs[a] = indexs[b];
                    indexs[b] = index;
                }
            }
        }

        // set sort render;
        for (int i = 0; i < formationData.curUnitCount; ++i)
        {
            // Values rise from 29999 in that sorted order, so the unit with the largest y gets
            // 29999, each with the layer name March.
            if (null != _unitViews[indexs[i]])
            {
                _unitViews[indexs[i]].SetRenderer(29999 + i, "March"); 
            }
        }
    }
   
    /// <summary>
    /// 旋转模型
    /// </summary>
    /// <param name="unitView"></param>
    /// <param name="dir"></param>本身方向
    /// <param name="pos"></param>相对总部队心相对位置
    private void SetUnitModel(ArmyUnitView unitView, Vector3 dir, Vector3 pos, bool setImd = true)
    {
        Transform tNode = unitView.transform;

        // Dividing by this object's lossyScale keeps each unit's world scale at unitDefaultScale
        // whatever the parent scaling, e.g. default 1 under a parent scaled 2 gives local 0.5.
        tNode.localScale = new Vector3(formationData.unitDefaultScale / this.transform.lossyScale.x, formationData.unitDefaultScale / this.transform.lossyScale.y, formationData.unitDefaultScale / this.transform.lossyScale.z);
        unitView.SetTo(pos);
        unitView.Rotate(dir);
    }

    /// <summary>
    /// 行军动作
    /// </summary>
    public void Move()
    {
        if (_unitViews != null)
        {
            for (int i = 0; i < formationData.curUnitCount; i++)
            {
                if (_unitViews[i] && _unitViews[i].gameObject.activeSelf)
                {
                    _unitViews[i].Move();
                }
            }
        }
    }

    #region action

    /// <summary>
    /// The parameter deltaPos hides the property of the same name; the formation data lays out
    /// curUnitCount points around it from radius and the current dir, and slot i takes point i.
    /// </summary>
    public void Attack(Vector3 deltaPos, float radius)
    {
        Vector3[] formation = formationData.CalcAttackFormation(deltaPos, radius, dir);

        for (int i = 0; i < formationData.curUnitCount; i++)
        {
            if (null != _unitViews[i])
            {
                _unitViews[i].Attack(formation[i], deltaPos);
            }
        }
    }

    public void Action(int actionIndex, Vector3 detalPos, float radius)
    {
        // Index 0 attacks and 1 hides all units; any other index does nothing.
        switch (actionIndex)
        {
            case 0:
                {
                    Attack(detalPos, radius);
                }
                break;
            case 1:
                {
                    Hide();
                }
                break;
        }
    }

    #endregion

    #endregion

    public void Dispose()
    {
        if (_unitViews != null)
        {
            for (int i = 0; i < _unitViews.Length; i++)
            {
                if (null != _unitViews[i])
                {
                    _unitViews[i].Dispose();		// _unitViews[i] 不需要destory,动画被缓存，LOD状态也是。
                }
            }
        }
    }

    #region LOD
    public void SetLOD(ArmyView.LODLEVEL lod)
    {
        // Compares enum values, so a level equal to or below the current one is ignored; units
        // inactive now are skipped and only catch up when a higher level arrives.
        if (curLod >= lod)
        {
            return;
        }
        curLod = lod;

        if (_unitViews != null)
        {
            for (int i = 0; i < _unitViews.Length; i++)
            {
                if (null != _unitViews[i] && _unitViews[i].gameObject && _unitViews[i].gameObject.activeSelf)
                {
                    _unitViews[i].SetLOD(lod);
                }
            }
        }
    }
    #endregion

    #region 参数类

    /// <summary>
    /// Input to SetUnits: troop type, a troop count that selects the formation step, a row offset
    /// copied to deltaPos, and dragon settings used only for the dragon type.
    /// </summary>
    public class Param
    {
        public MarchViewControler.TroopViewType type;
        public int troopsCount;
        public float deltaPos;
        public DB.DragonData.Tendency dragonTendency = DB.DragonData.Tendency.outside;
        public int dragonLevel = 0;
        public bool setImd = true;

        public void Show()
        {
        }
    }

    #endregion
}
