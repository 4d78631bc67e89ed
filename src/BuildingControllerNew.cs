/*
 * Builds a city building's visuals for its level and decides whether the building is idle.
 * SetLevel replaces three child objects it tracks in private fields: a level flag under mLevelNr,
 * the building model chosen by icon level, and an animation loaded asynchronously; it detaches and
 * destroys each old one before making its replacement. IsIdleState combines the building type with
 * BarracksManager's upgrade, training and collection checks. UpdateEquipmentCollectionUI opens or
 * closes a forging bubble that the caller keeps between calls. InitBuilding and Dispose are empty
 * hooks for subclasses, and the nested BIClick and BIFormat give subclasses a JSON shape for
 * analytics.
 */
using UnityEngine;
using System.Collections;
using UI;
using Pathfinding.Serialization.JsonFx;

public class BuildingControllerNew : BuildingController
{
    /// <summary>
    /// Set once the animation load starts, and cleared only when an existing animation instance is
    /// destroyed; the load in SetLevel runs only while it is false.
    /// </summary>
    private bool hasloadanim = false;
    private GameObject oldlevelbuild;
    private GameObject oldlevelbuildanim;
    private GameObject oldlevelflag;

    public override void SetLevel(int value, bool loadanim = true)
    {
        string temp = string.Empty;
        // Level 0 is built as level 1 and is marked by appending "temp" to the model instance's
        // name below.
        if (value == 0)
        {
            temp = "temp";
            value = 1;//建筑最低创建1级
        }
        _level = value;

        if (null != oldlevelflag)
        {
            // Destroy takes effect at the end of the frame, so detaching first takes the old flag
            // out of the hierarchy at once.
            oldlevelflag.transform.parent = null;
            GameObject.Destroy(oldlevelflag);
        }
        string fullflagpath = "Prefab/City/level_" + Utils.ZeroPad(value, 3);
        
        GameObject levelFlagObj = GameObject.Instantiate(AssetManager.Instance.HandyLoad(fullflagpath)) as GameObject;
        // Without mLevelNr the flag stays at the scene root, so its local position and scale act
        // as world values.
        if(null == mLevelNr)
        {
            Debug.LogWarning("null mLevelNr ~~~~~~" + gameObject.name);
        }
        else
        {
            levelFlagObj.transform.parent = this.mLevelNr.transform;
        }
        levelFlagObj.transform.localPosition = Vector3.zero;
        levelFlagObj.transform.localScale = Vector3.one;
        oldlevelflag = levelFlagObj;

        
        if (null != oldlevelbuild)
        {
            oldlevelbuild.transform.parent = null;
            GameObject.Destroy(oldlevelbuild);
            oldlevelbuild = null;
        }
        
        // The model is picked by icon level, not building level; a null type is passed when no
        // building item is set.
        int iconlevel = CityManager.inst.GetIconLevelFromBuildingLevel(_level, mBuildingItem == null ? null : mBuildingItem.mType);
        // Example: an object named "barracks(Clone)" with icon level 3 loads
        // "Prefab/City/barracks_l3", and its animation comes from "Prefab/City/barracks_l3_anim".
        string buildingstr = gameObject.name.Replace("(Clone)", string.Empty);
        string fullpath = "Prefab/City/" + buildingstr + "_l" + iconlevel;

        GameObject buildingobj = GameObject.Instantiate(AssetManager.Instance.HandyLoad(fullpath)) as GameObject;
        buildingobj.name += temp;

        buildingobj.transform.parent = this.transform;
        buildingobj.transform.localPosition = Vector3.zero;
        buildingobj.transform.localScale = Vector3.one;
        oldlevelbuild = buildingobj;

        // When loadanim is false, any existing animation object is left in place.
        if (!loadanim)
            return;

        if (null != oldlevelbuildanim)
        {
            oldlevelbuildanim.transform.parent = null;
            GameObject.Destroy(oldlevelbuildanim);
            oldlevelbuildanim = null;
            hasloadanim = false;
        }

        string fullanimpath = "Prefab/City/" + buildingstr + "_l" + iconlevel + "_anim";
        if (!hasloadanim)
        {
            AssetManager.Instance.LoadAsync(fullanimpath, (UnityEngine.Object animobj,bool ret) =>
            {
                // The callback can run after this method has returned; it instantiates only when
                // an object was loaded, and unloads the asset once the instance exists.
                if (null != animobj && null != this.gameObject)
                {
                    GameObject animobject = GameObject.Instantiate(animobj) as GameObject;
                    animobject.transform.parent = this.transform;
                    animobject.transform.localPosition = Vector3.zero;
                    animobject.transform.localScale = Vector3.one;
                    oldlevelbuildanim = animobject;
                    AssetManager.Instance.UnLoadAsset(fullanimpath);
                }
                
            });
            hasloadanim = true;
        }



    }

    public virtual void InitBuilding()
    {
    }

    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Returns false when there is no building item, for watchtowers, and whenever BarracksManager
    /// reports an upgrade, training or pending collection for this building ID.
    /// </summary>
    public virtual  bool IsIdleState()
    {
        if (mBuildingItem == null)
        {
            return false;
        }

        if ("watchtower" == mBuildingItem.mType)
        {
            return false;
        }

        bool isUpgrading = BarracksManager.Instance.IsBuildingUpgrading(mBuildingID);
        bool isTraining = BarracksManager.Instance.IsUnitTraining(mBuildingID);
        bool isWaitingCollection = BarracksManager.Instance.IsWaitingCollection(mBuildingID);

        return (!isUpgrading && !isTraining && !isWaitingCollection);
    }

    /// <summary>
    /// Serialized through BIFormat into analytics JSON; callers overwrite the default key.
    /// </summary>
    public class BIClick
    {
        public string key = "tutorial_step";
        public string value;
    }

    /// <summary>
    /// The bubble over the building that collects the bag's forged equipment (Blacksmith:collect or
    /// the knight's) and shows the piece: returns the bubble now shown, or null once none is left.
    /// </summary>
    protected CollectionUI UpdateEquipmentCollectionUI(CollectionUI m_CollectionUI, BagType bagType)
    {
		if (EquipmentManager.Instance.HasUnCollectedEquipment(bagType))
        {
            // A bubble is created only when the caller passed none, so calling this on every
            // update keeps the same instance.
            if (!m_CollectionUI)
            {
				CityCircleBtnPara p = new CityCircleBtnPara(AtlasType.Gui_2, "btn_finish_forging", "id_build", new EventDelegate(delegate () { 
					// After a successful collect, the item_id in the response picks the piece
					// shown in the success popup.
					EquipmentManager.Instance.CollectEquipment(bagType, (ret, orgData) => {
						if (ret)
							{
								Hashtable data = orgData as Hashtable;
								UIManager.inst.OpenPopup("Equipment/EquipmentForgeSuccessfullyPopup",
									new EquipmentForgeSuccessfullyPopup.Parameter { bagType= bagType, equipmenItemID = int.Parse(data["item_id"].ToString()) });
							}
					});
				}));

				// The caller must store the returned bubble and pass it back, or the next call
				// opens another one.
				m_CollectionUI = CollectionUIManager.Instance.OpenCollectionUI(transform, p, CollectionUI.CollectionType.TrainSoldier);
            }
        }
        else
        {
            // Once nothing is left to collect, the bubble is closed and null goes back to the
            // caller.
            if (m_CollectionUI)
            {
                m_CollectionUI.Close();
                m_CollectionUI = null;
            }
        }
		return m_CollectionUI;
    }

    /// <summary>
    /// Wraps a BIClick in the d_c1 field, so the JSON reads {"d_c1":{"key":...,"value":...}}.
    /// </summary>
    public class BIFormat
    {
        public BIClick d_c1 = new BIClick();
    }
}
