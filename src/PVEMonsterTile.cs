/*
 * PVE map tile that loads a monster model asynchronously under m_RootTransform. The tile gives the
 * model a random yaw that is fixed for the tile's lifetime, resets its animation events, and
 * applies the tile's sorting layer to its skinned meshes once loading finishes. CreateModel starts
 * each load, OnLoaded completes it, and OnFinalize tears down the model or cancels a pending
 * request. The callback given to CreateModel fires at most once per load.
 */
using System;
using UnityEngine;

public class PVEMonsterTile : PVETile
{
    public Transform m_RootTransform;
    /// <summary>
    /// Loaded model instance; null before loading completes and after OnFinalize.
    /// </summary>
    GameObject m_Model;
    /// <summary>
    /// Skinned renderers cached on load, so sorting-layer updates need no search.
    /// </summary>
    SkinnedMeshRenderer[] m_SkinnedMeshRenderers;
    /// <summary>
    /// Pending spawn request; non-null only while a load is in flight.
    /// </summary>
    PrefabSpawnRequestEx m_Request;
    /// <summary>
    /// Caller's callback and data, held until OnLoaded hands them back.
    /// </summary>
    System.Action<GameObject, object> m_Callback;
    object m_UserData;
    /// <summary>
    /// Set by SetSortingLayerID and cleared once the layer is applied to the renderers.
    /// </summary>
    bool m_Changed;
    /// <summary>
    /// Yaw in degrees given to the model; chosen once per tile.
    /// </summary>
    float m_Rotation;
    bool m_InitRotation;
    /// <summary>
    /// Chooses the yaw only on the first call: r below 0.6 (about 60%) gives 270 - 360 = -90
    /// degrees, otherwise 180 - 360 = -180 degrees.
    /// </summary>
    void InitRotationOnce()
    {
        if (!m_InitRotation)
        {
            m_InitRotation = true;
            // The global Unity random generator is reseeded from the current UTC ticks, truncated
            // to int, before r is drawn.
            UnityEngine.Random.seed = (int)System.DateTime.UtcNow.Ticks;
            float r = UnityEngine.Random.Range(0, 1.0f);
            if (r < 0.6f)
            {
                m_Rotation = 270 - 360;
            }
            else
            {
                m_Rotation = 180 - 360; ;
            }
        }
    }
    public override void OnInitialize()
    {
        base.OnInitialize();
        // Because m_InitRotation is never reset, a recycled tile keeps its first yaw.
        this.InitRotationOnce();
    }
    /// <summary>
    /// Runs the base finalization, then drops the model, any pending load and the stored callback,
    /// so a later CreateModel starts clean.
    /// </summary>
    public override void OnFinalize()
    {
        base.OnFinalize();
        // Clearing the flag here also means a sorting layer set before CreateModel is not applied
        // to the new model until SetSortingLayerID is called again.
        m_Changed = false;
        if (this.m_Model != null)
        {
            PrefabManagerEx.Instance.Destroy(m_Model);
            this.m_Model = null;
            this.m_SkinnedMeshRenderers = null;
        }
        if (this.m_Request != null)
        {
            // A load still in flight is cancelled, so a stale model cannot arrive after
            // finalization.
            this.m_Request.cancel = true;
            this.m_Request = null;
        }

        m_Callback = null;
        m_UserData = null;
    }

    /// <summary>
    /// Starts loading the monster prefab named by type; any previous model or load is discarded
    /// first.
    /// </summary>
    public void CreateModel(string type, System.Action<GameObject, object> callback = null, object data = null)
    {
        // Finalize comes before storing the new callback, because OnFinalize nulls m_Callback and
        // m_UserData.
        this.OnFinalize();

        m_Callback = callback;
        m_UserData = data;

        // Registers the prefab path for this type before spawning, so the manager can resolve the
        // type name.
        PrefabManagerEx.Instance.AddRouteMapping(type, ConfigWorldEncounter.GetMonsterPrefabPath(type));

        // The spawn gets null user data; the caller's data travels in m_UserData instead.
        object userData = null;
        this.m_Request = PrefabManagerEx.Instance.SpawnAsync(type, this.m_RootTransform, this.OnLoaded, userData);
    }

    /// <summary>
    /// Spawn completion: records the model, places it at the root's origin with the chosen yaw and
    /// unit scale, and caches its renderers.
    /// </summary>
    void OnLoaded(GameObject go, object userData)
    {
        // Clearing the request first lets UpdateSortingLayer apply a pending layer change.
        this.m_Request = null;
        this.m_Model = go;

        this.m_Model.transform.localPosition = Vector3.zero;
        this.m_Model.transform.localRotation = Quaternion.Euler(0, m_Rotation, 0);
        this.m_Model.transform.localScale = Vector3.one;
        this.m_SkinnedMeshRenderers = this.m_Model.GetComponentsInChildren<SkinnedMeshRenderer>();

        // Passing true includes inactive children, so every animation event component on the model
        // is reset.
        MonsterAnimEvent[] events = go.GetComponentsInChildren<MonsterAnimEvent>(true);
        for (int i = 0; i < events.Length; ++i)
        {
            events[i].Reset();
        }

        // The callback is cleared after invoking, so it fires only once per load.
        if (m_Callback != null)
        {
            m_Callback(go, m_UserData);
            m_Callback = null;
            m_UserData = null;
        }
    }

    /// <summary>
    /// Applies the calculator's layer ID only when no load is pending, a change is flagged and the
    /// model exists; until then the flag stays set, so a change made during loading is applied on a
    /// later update.
    /// </summary>
    protected override void UpdateSortingLayer()
    {
        base.UpdateSortingLayer();
        if (m_Request == null && m_Changed && this.m_Model)
        {
            m_Changed = false;
            if (this.m_SkinnedMeshRenderers != null)
            {
                int id = this.calculator.GetSortingLayerID();
                int rendererCount = this.m_SkinnedMeshRenderers.Length;
                for (int i = 0; i < rendererCount; ++i)
                {
                    this.m_SkinnedMeshRenderers[i].sortingLayerID = id;
                }
            }
        }
    }
    /// <summary>
    /// Defers the renderer update by flagging it; UpdateSortingLayer does the actual assignment.
    /// </summary>
    public override void SetSortingLayerID(ISortingLayerCalculator calculator)
    {
        base.SetSortingLayerID(calculator);
        m_Changed = true;
    }
}
