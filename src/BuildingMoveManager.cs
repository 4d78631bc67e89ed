/*
 * Runs the city's building-relocation mode as a singleton created on first access.
 * ShowMovableCircle limits city camera input to the move layer, spawns candidate circles on each
 * movable building and waits for a selection. The first click keeps only the circles in that
 * building's zone, adds circles on that zone's plots and marks the building selected. The second
 * click, on another building or a plot, opens a gold confirmation that either swaps the two
 * buildings or asks the server to move the building to the plot. ExitBuildingMove restores the
 * camera mask and destroys the circles; Init must load the circle prefab before any spawn.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class BuildingMoveManager : MonoBehaviour
{
    private const string movablecirclepath = "Prefab/City/movablecircle";
    private static BuildingMoveManager _instance = null;

    private UICamera ccamera = null;
    private bool isMoving = false;
    /// <summary>
    /// Camera event mask saved on entry and restored by ExitBuildingMove.
    /// </summary>
    private LayerMask cacheCityCamera = 0;

    /// <summary>
    /// Holds every spawned circle; it is filled from the async spawn callbacks rather than at the
    /// call, and emptied on exit.
    /// </summary>
    private List<MovableCircle> mcs = new List<MovableCircle>();

    private MoveState ms = MoveState.None;

    /// <summary>
    /// None before entry, WaitSelect until a building is picked, and WaitExchange until the target
    /// is picked.
    /// </summary>
    private enum MoveState
    {
        None = 0,
        WaitSelect = 1,
        WaitExchange = 2,
    }

    public static BuildingMoveManager Instance
    {
        get
        {
            // Created on first access as a new GameObject holding this component.
            if (null == _instance)
            {
                GameObject go = new GameObject();
                _instance = go.AddComponent<BuildingMoveManager>();
                go.name = "BuildingMoveManager";
            }

            return _instance;
        }
    }

    private BuildingController selectedBuilding = null;
    private GameObject movablecircle = null;

    /// <summary>
    /// 入口
    /// </summary>
    public void ShowMovableCircle()
    {
        // isMoving blocks re-entry and is cleared only by ExitBuildingMove.
        if(isMoving)
            return;
        isMoving = true;
        ccamera = UI.UIManager.inst.cityCamera.GetComponent<UICamera>();
        cacheCityCamera = ccamera.eventReceiverMask;
        // Only the move layer receives clicks; for example, layer 9 gives mask 512.
        ccamera.eventReceiverMask = 1 << GameEngine.Instance.BuildingMoveLayer;

        mcs.Clear();

        foreach (GameObject go in CitadelSystem.inst.GobBuildings)
        {
            BuildingController bc = go.GetComponent<BuildingController>();
            if (null == bc)
                continue;

            if (bc.CanMove)
            {
                // Each movable building needs a child named movablecircle to parent its circle.
                GameObject mcparent = Utils.FindChild(bc.gameObject, "movablecircle");
                PrefabManagerEx.Instance.SpawnAsync(movablecircle, mcparent.transform, delegate (GameObject obj, object data) 
                {
                    MovableCircle mc = obj.GetComponent<MovableCircle>();
                    mc.SetState(MovableCircle.CircleState.Candidate);
                    mc.onCircleClicked += OnMovableSelected;
                    mcs.Add(mc);
                });
            }
        }

        UI.UIManager.inst.publicHUD.ShowBuildingMovePanel(1);
        ms = MoveState.WaitSelect;
    }

    public void OnMovableSelected(GameObject clickedgo)
    {
        if (ms == MoveState.WaitSelect)
        {
            UI.UIManager.inst.publicHUD.ShowBuildingMovePanel(2);
            ms = MoveState.WaitExchange;
            // The clicked object is read as a building here, and its zone decides which circles
            // stay.
            BuildingController bc = clickedgo.GetComponent<BuildingController>();

            // Removals are collected first because removing from mcs while enumerating it would
            // throw.
            List<MovableCircle> deletelists = new List<MovableCircle>();
            foreach (MovableCircle movc in mcs) 
            {
                BuildingController mbc = movc.GetComponentInParent<BuildingController>();
                if(mbc.mZone != bc.mZone)
                {
                    deletelists.Add(movc);
                }
            }

            foreach (MovableCircle movc in deletelists)
            {
                PrefabManagerEx.Instance.Destroy(movc.gameObject);
                mcs.Remove(movc);
            }

            deletelists.Clear();

            GameObject citygo = null;
            // Plots come from the Rural root for rural buildings and from Urban for every other
            // zone.
            if (bc.mZone == CityPlotController.PLOT_TYPE.PLOT_RURAL)
            {
                citygo = Utils.FindChild(CitadelSystem.inst.MapRoot, "Rural");
            }
            else
            {
                citygo = Utils.FindChild(CitadelSystem.inst.MapRoot, "Urban");
            }

            CityPlotController[] cps = citygo.GetComponentsInChildren<CityPlotController>();
            foreach (CityPlotController cp in cps) 
            {
                GameObject mcparent = Utils.FindChild(cp.gameObject, "movablecircle");
                if(null == mcparent)
                    continue;
                PrefabManagerEx.Instance.SpawnAsync(movablecircle, mcparent.transform, delegate (GameObject obj, object data) 
                {
                    // Inverting the parent's scale keeps the circle at its prefab size; for
                    // example, parent scale 2 gives local scale 0.5.
                    Vector3 scale = new Vector3(1f / obj.transform.parent.localScale.x, 1f / obj.transform.parent.localScale.y, 1f / obj.transform.parent.localScale.z);
                    obj.transform.localScale = scale;
                    MovableCircle mc = obj.GetComponent<MovableCircle>();
                    mc.SetState(MovableCircle.CircleState.Candidate);
                    mc.onCircleClicked += OnMovableSelected;
                    mcs.Add(mc);
                });
            }

            this.selectedBuilding = bc;
            // The building's own circle, the first MovableCircle under it, is marked selected.
            selectedBuilding.GetComponentInChildren<MovableCircle>().SetState(MovableCircle.CircleState.Selected);
        }
        else if (ms == MoveState.WaitExchange)
        {
            string ti = ScriptLocalization.Get("move_building_confirm_description", true);
            // The move cost comes from the building_move game config and is shown in the popup.
            int gn = ConfigManager.inst.DB_GameConfig.GetData("building_move").ValueInt;
            //交换位置
            BuildingController clickedbc = clickedgo.GetComponent<BuildingController>();
            //建筑
            if (null != clickedbc)
            {
                // Clicking the selected building again does nothing and keeps the state.
                if(clickedbc == selectedBuilding)
                {
                    return;
                }

                UI.UIManager.inst.OpenPopup("GoldConsumePopup", new GoldConsumePopup.Parameter{
                    confirmButtonClickEvent = delegate () {
                        selectedBuilding.SwapBuilding(clickedbc);
                        ExitBuildingMove();
                    },
                    description = ti,
                    goldNum = gn
                });
            }
            else//城块
            {
                UI.UIManager.inst.OpenPopup("GoldConsumePopup", new GoldConsumePopup.Parameter
                {
                    confirmButtonClickEvent = delegate () {
                        CityPlotController clickedcpc = clickedgo.GetComponent<CityPlotController>();
                        // The old slot is read before the request because SetMapLocation changes
                        // it; on success, the old plot is shown again.
                        int oldslotid = selectedBuilding.mBuildingItem.mSlotid;
                        MessageHub.inst.GetPortByAction("City:moveObject").SendRequest(Utils.Hash("building_id", this.selectedBuilding.mBuildingID, "slot_id", clickedcpc.SlotId), delegate (bool arg1, object arg2) {
                            if (!arg1)
                                return;
                            CityPlotController.SetVisible(oldslotid, true);
                            selectedBuilding.SetMapLocation(clickedcpc.SlotId);
                            VfxManager.Instance.CreateAndPlay("Prefab/VFX/fx_jianzhushengji_small", selectedBuilding.transform);
                        }, true);
                        // Exit runs right after the request is sent, without waiting for the
                        // reply.
                        ExitBuildingMove();
                    },
                    description = ti,
                    goldNum = gn
                });
            }
        }
    }

    public void ExitBuildingMove()
    {
        if (!isMoving)
            return;
        isMoving = false;
        ccamera.eventReceiverMask = cacheCityCamera;
        foreach (MovableCircle mc in mcs)
        {
            PrefabManagerEx.Instance.Destroy(mc.gameObject);
        }
        mcs.Clear();
        UI.UIManager.inst.publicHUD.HideBuildingMovePanel();
    }

    public void ShowTargetCircle()
    {
    }

    public void Selected()
    {
    }


    public void Init()
    {
        // Loads the prefab once; Dispose unloads it and clears the reference, so a later Init
        // reloads it.
        if (null == movablecircle)
        {
            movablecircle = AssetManager.Instance.Load(movablecirclepath) as GameObject;
        }
    }

    public void Dispose()
    {
        AssetManager.Instance.UnLoadAsset(movablecirclepath);
        movablecircle = null;
    }
}
