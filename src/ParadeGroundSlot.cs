/*
 * Shows one troop type on a parade ground slot as a grid of soldier sprites, where the number of
 * visible sprites follows troopCount divided by totalCount. Setting unitType to a real type builds
 * the grid: _GetTroopFormationByType picks columns and rows, the _troopFormation setter computes
 * centred positions, and _CreateSprites instantiates one hidden prefab per cell. Changes to
 * troopCount or totalCount go through _ResetDisplayCount into the displayCount setter, which
 * activates the first N sprites and hides the rest. Setting unitType to invalid destroys the
 * sprites.
 */
using System;
using UnityEngine;

/// <summary>
/// 阅兵场单独单位格子(展示单独兵种总量，为4格，东南西北)
/// </summary>
public class ParadeGroundSlot : MonoBehaviour
{
    /// <param name="inType">类型</param>
    /// <param name="inTroopCount">数量</param>
    /// <param name="inTroopTotalCount">总数</param>
	public void SetSlot(TroopType inType, int inTroopCount, int inTroopTotalCount)
	{
		// unitType is set first so the sprite grid exists before the count setters touch it.
		// troopCount goes last because its setter always recomputes the display, even when the
		// value is unchanged and _CreateSprites has just reset the visible count to zero.
		unitType = inType;
		totalCount = inTroopTotalCount;
		troopCount = inTroopCount;
	}

    /// <summary>
    /// 清空本格显示数据
    /// </summary>
	public void Clear()
	{
		// Counts are zeroed while the sprites still exist, because the displayCount setter hides
		// sprites by index; only then does the invalid type destroy them.
		troopCount = 0;
		totalCount = 0;
		unitType = TroopType.invalid;
	}

	//Unit部队类型
	[SerializeField] private TroopType _unitType = TroopType.invalid;
	public TroopType unitType
	{
		get { return _unitType; }
		set
		{
			// Assigning the current type again does nothing, so sprites are rebuilt only on an
			// actual change of type.
			if (_unitType != value)
			{
				_unitType = value;
				if (_unitType == TroopType.invalid)
				{
					_DestroySprites();
				}
				else
				{
					_CreateSprites();
				}
			}
		}
	}

	//当前的Troops数量
    [SerializeField]
    private int _troopCount;
	public int troopCount
	{
		get { return _troopCount; }
		set { _troopCount = value; _ResetDisplayCount(); }
	}

	//当前的Troops总数量
    [SerializeField]
    private int _totalCount;
    public int totalCount
	{
		get { return _totalCount; }
		set 
		{
			if (_totalCount != value)
			{
				_totalCount = value;
				_ResetDisplayCount();
			}
		}
	}

    //阵型总数
	private int _troopFormationCount;
    [SerializeField]
    private int _displayCount;

	//单个格子的小人阵型
	private GameObject[] _troopFormationGO;
	private Vector3[] _troopFormationPos;
    //阵型(格子数比率)
    private Vector2 __troopFormation;
    private Vector2 _troopFormation
	{
		get
		{
			return __troopFormation; 
		}
		set
		{
             __troopFormation = value;
			// Cells are stored row by row at index j * columns + i, so a 4 by 3 formation gives 12
			// cells.
			_troopFormationCount = (int)(_troopFormation.x * _troopFormation.y);
			_troopFormationPos = new Vector3[_troopFormationCount];
			{
				// Each step is half a cell, so 4 columns sit at -3, -1, 1 and 3 half-cells,
				// symmetric around the slot centre. A zero formation divides by zero in float,
				// which raises no exception, and both loops run zero times.
				Vector3 cellXDir = ParadeGroundConfig.FORMATION_DIR_X * 100.0f / (value.x * 2.0f);				
				Vector3 cellYDir = ParadeGroundConfig.FORMATION_DIR_Y * 100.0f / (value.y * 2.0f);	
				Vector3 centerDes = -cellXDir * (value.x - 1) - cellYDir * (value.y - 1);               //队列偏移
				for (int j = 0; j < (int)value.y; j++)
				{
					for (int i = 0; i < (int)value.x; i++)
					{
						_troopFormationPos[j * (int)value.x + i] = centerDes + cellXDir * i * 2.0f + cellYDir * j * 2.0f;
						// This reads unitType, which the setter has already changed before
						// _CreateSprites runs. Cavalry cells with an odd column index i are pushed
						// half a cell further along the X direction.
						if (unitType == TroopType.class_cavalry && (i % 2) == 1)
						{
							_troopFormationPos[j * (int)value.x + i] += cellXDir * 0.5f;		//骑兵偶数行偏移
						}
						// z runs from -count for index 0 up to -1 for the last cell.
						_troopFormationPos[j * (int)value.x + i].z = -_troopFormationCount + (j * (int)value.x + i);
					}
				}
			}
		}
	}

	/// <summary>
    /// 创建士兵阵型展示(部队类型改变时候)
    /// </summary>
	private void _CreateSprites()
	{
		_DestroySprites();

		_troopFormation = _GetTroopFormationByType();
		_troopFormationGO = new GameObject[_troopFormationCount];

		UnityEngine.Object model = _GetTroopModelByType();
		for (int i = 0; i < _troopFormationCount; i++)
		{
			_troopFormationGO[i] = GameObject.Instantiate(model) as GameObject;
            _troopFormationGO[i].name = string.Format("{0}_{1}", unitType.ToString(), (100 + i));
			_troopFormationGO[i].transform.parent = transform;
			_troopFormationGO[i].transform.localPosition = _troopFormationPos[i];
			_troopFormationGO[i].transform.rotation = Quaternion.identity;
			// Sprites start hidden, and _displayCount is set to zero at the end to match, so the
			// next positive displayCount assignment is not skipped as unchanged.
			_troopFormationGO[i].SetActive(false);				

			//前排压后排
			SpriteRenderer inSpriteRenderer = _troopFormationGO[i].GetComponent<SpriteRenderer>();
			// Index 0 gets the highest order and draws on top. Every prefab must carry a
			// SpriteRenderer for this line to work.
			inSpriteRenderer.sortingOrder = _troopFormationCount - i;
		}

		//刚创建时候，1人也不展示
		_displayCount = 0;
	}
	
	private void _DestroySprites()
	{
		if(_troopFormationGO != null)
		{
			for(int i = 0; i < _troopFormationGO.Length; i++)
			{
				GameObject.Destroy(_troopFormationGO[i]);
			}
		}
	}

    /// <summary>
    /// Resets显示的小人数目
    /// </summary>
	private void _ResetDisplayCount()
	{
		if (_totalCount == 0)
		{
			displayCount = 0;
		}
		else
		{
			// At least one sprite is shown whenever totalCount is nonzero. Example: with 12 cells,
			// 50 of 100 troops gives 0.5 * 12 = 6, plus 1 makes 7. A full 100 of 100 gives 13,
			// which the setter clamps to 12.
			displayCount = (int)(((float)_troopCount / (float)_totalCount) * _troopFormationCount) + 1;
		}
	}

	public int displayCount
	{
		get { return _displayCount; }
		set
		{
			// An unchanged value skips all activation work. Values above the cell count are
			// clamped to it.
			if (_displayCount != value)
			{
				//超出阵型
				if (value > _troopFormationCount)
				{
					_displayCount = _troopFormationCount;
				}
				else
				{
					_displayCount = value;
				}

				//反过来伺候，后显示的把先显示的盖住
				for(int i = (_displayCount - 1); i >= 0; i--)
				{
					_troopFormationGO[i].SetActive(true);
				}
                //隐藏没有显示的小人
				for (int i = _displayCount; i < _troopFormationCount; i++)
				{
					_troopFormationGO[i].SetActive(false);
				}
			}
		}
    }

	private Vector2 _GetTroopFormationByType()
	{
		switch (unitType)
		{
			case TroopType.class_infantry:
			case TroopType.class_ranged:
			case TroopType.class_artyclose:
				return ParadeGroundConfig.FORMATION_INFANTRY_RANGED_ARTYCLOSE_TROOPS;

			case TroopType.class_cavalry:
				return ParadeGroundConfig.FORMATION_CAVARLY_TROOPS;

			case TroopType.class_artyfar:
				return ParadeGroundConfig.FORMATION_ARTYFAR;

			default:
				// Types without a formation get zero cells, so no sprites are created for them.
				return Vector2.zero;
		}
	}

	private UnityEngine.Object _GetTroopModelByType()
	{
		switch (unitType)
		{
			case TroopType.class_infantry:
				return AssetManager.Instance.HandyLoad("Prefab/ParadeGround/InfantryParadeGround");	

			case TroopType.class_ranged:
				return AssetManager.Instance.HandyLoad("Prefab/ParadeGround/Ranged");	
				
			case TroopType.class_cavalry:
				return AssetManager.Instance.HandyLoad("Prefab/ParadeGround/Cavalry");	
				
			case TroopType.class_artyclose:
				return AssetManager.Instance.HandyLoad("Prefab/ParadeGround/ArtyClose");	
				
			case TroopType.class_artyfar:
				return AssetManager.Instance.HandyLoad("Prefab/ParadeGround/ArtyFar");

			default:
				return null;
		}
	}
}
