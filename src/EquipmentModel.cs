/*
 * Pairs one piece of hero equipment data with two arrays of MeshDetail, each wrapping one skinned
 * or static mesh renderer that has been moved under a parent transform, reset to its local origin
 * and hidden. Create records only the data, the parent and the female flag; no renderer exists
 * until the arrays are filled. AssignBones calls InstantiateModel, then asks every detail in both
 * arrays to rebind its skinned mesh to a skeleton by looking up bone names under a given root. A
 * successful pass is remembered per root, so a repeated call with that root returns at once.
 * Destroy tears down every wrapped game object and drops both arrays.
 */
using UnityEngine;
using System;


public class EquipmentModel
{
    /// <summary>
    /// Never null on an instance built by Create, which refuses null data.
    /// </summary>
    private Hero_EquipmentData _equipmentData;
    private MeshDetail[] _modelInstances;
    private bool _visible;
    private Transform _parent;
    /// <summary>
    /// Root of the last AssignBones pass; with _assignBonesSucceed it forms a cache that is reused
    /// only when the same root is passed again after a full success.
    /// </summary>
    private Transform _boneRoot;
    private bool _instantiateModel;
    private bool _assignBonesSucceed;
    private bool _isFemale;
    /// <summary>
    /// Handled exactly like _modelInstances by Destroy and AssignBones: the same teardown and the
    /// same bone binding.
    /// </summary>
    private MeshDetail[] _leftModelInstance;

    /// <summary>
    /// Returns null for null data, so callers must check the result; nothing is loaded or
    /// instantiated here.
    /// </summary>
    public static EquipmentModel Create(Transform inParent, Hero_EquipmentData inData, bool inFemale)
    {
        if (inData == null)
        {
            return null;
        }
        EquipmentModel result = new EquipmentModel();
        result._equipmentData = inData;
        result._parent = inParent;
        result._isFemale = inFemale;
        return result;
    }

    private static bool InitMeshDetail(string inPrefabName, Transform inParent, out MeshDetail[] outDetail)
    {
        outDetail = null;
        UnityEngine.Object orgObject = null;
        if (orgObject == null)
        {
            return false;
        }

        // The clone is cast to GameObject; a non-GameObject asset is logged and the source object
        // destroyed.
        GameObject obj = GameObject.Instantiate(orgObject) as GameObject;
        if (obj == null)
        {
            UnityEngine.Debug.LogError(string.Format("Object {0} is not a GameObject", orgObject.name));
            GameObject.Destroy(orgObject);
            return false;
        }

        // Both searches include inactive children' parents only as Unity's defaults allow; each
        // found component gets its own MeshDetail.
        SkinnedMeshRenderer[] skins = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
        MeshFilter[] meshFilters = obj.GetComponentsInChildren<MeshFilter>();
        // A clone with neither renderer kind is useless and is destroyed at once, leaving
        // outDetail null.
        if (skins.Length + meshFilters.Length <= 0)
        {
            GameObject.Destroy(obj);
            return false;
        }

        bool instantiated = false;
        // Skinned details fill the front of the array and static ones follow at offset
        // skins.Length; with 2 skins and 1 filter, indices 0 and 1 are skins and index 2 is the
        // filter.
        outDetail = new MeshDetail[skins.Length + meshFilters.Length];
        for (int j = 0; j < skins.Length; ++j)
        {
            outDetail[j] = new MeshDetail(inParent, skins[j]);
            // Marks whether a wrapped component sits on the clone's root object itself; such a
            // root must be kept alive.
            if(outDetail[j].skinInstance && outDetail[j].skinInstance.gameObject== obj)
            {
                instantiated = true;
            }
        }
        for (int j = 0; j < meshFilters.Length; ++j)
        {
            int index = j + skins.Length;
            outDetail[index] = new MeshDetail(inParent, meshFilters[j]);

            if (outDetail[index].staticInstance && outDetail[index].staticInstance.gameObject == obj)
            {
                instantiated = true;
            }
        }

        // Each MeshDetail constructor has already moved its component's object under inParent, so
        // destroying a root that owns no wrapped component leaves the wrapped meshes intact.
        if(!instantiated)
        {
            GameObject.Destroy(obj);
        }

        return instantiated;
    }

    public Hero_EquipmentData EquipmentData
    {
        get
        {
            return _equipmentData;
        }
    }

    /// <summary>
    /// Each detail destroys its own game object; nulling the arrays makes a second call a no-op and
    /// makes AssignBones skip them.
    /// </summary>
    public void Destroy()
    {
        if (_modelInstances != null)
        {
            for (int i = 0; i < _modelInstances.Length; ++i)
            {
                _modelInstances[i].Destroy();
            }
            _modelInstances = null;
        }
        if (_leftModelInstance != null)
        {
            for (int i = 0; i < _leftModelInstance.Length; ++i)
            {
                _leftModelInstance[i].Destroy();
            }
            _leftModelInstance = null;
        }
    }

    public bool AssignBones(Transform inRoot)
    {
        if (inRoot == null)
        {
            return false;
        }

        // Cache hit: the same root after a full success skips instantiation and the bone searches.
        if (_boneRoot == inRoot && _assignBonesSucceed)
        {
            return true;
        }

        InstantiateModel();

        // Reset before the loops so that a failure part way through leaves the flag false and the
        // next call retries. With both arrays null or empty, the method returns false.
        _assignBonesSucceed = false;
        _boneRoot = inRoot;

        if (_modelInstances != null)
        {
            for (int i = 0; i < _modelInstances.Length; ++i)
            {
                // Stops at the first detail that fails; earlier details keep their new bones,
                // while later ones are not touched.
                _assignBonesSucceed = _modelInstances[i].AssignBones(_boneRoot);
                if (!_assignBonesSucceed)
                {
                    return _assignBonesSucceed;
                }
            }
        }

        if (_leftModelInstance != null)
        {
            for (int i = 0; i < _leftModelInstance.Length; ++i)
            {
                _assignBonesSucceed = _leftModelInstance[i].AssignBones(_boneRoot);
                if (!_assignBonesSucceed)
                {
                    return _assignBonesSucceed;
                }
            }
        }
        return _assignBonesSucceed;
    }

    public void Attach(Transform inParent, Transform inRightHand, Transform inLeftHand, bool inVisible)
    {

    }

    void InstantiateModel()
    {
    }

    /// <summary>
    /// Wraps exactly one renderer: skinInstance or staticInstance is set, depending on which
    /// constructor built it. renderer points at the same object for either kind.
    /// </summary>
    public class MeshDetail
    {
        /// <summary>
        /// Root bone name assumed when a skinned mesh has no root bone, so that rebinding still has
        /// a name to search for.
        /// </summary>
        public const string DefaultRootBone = "Bip001";
        public SkinnedMeshRenderer skinInstance;
        public MeshFilter staticInstance;
        public Renderer renderer;
        public string[] boneNames;
        /// <summary>
        /// Stays empty for static details; an empty name makes AssignBones use the given root
        /// directly instead of searching.
        /// </summary>
        public string rootBoneName = string.Empty;

        public MeshDetail(Transform inParent, SkinnedMeshRenderer inSkin)
        {
            skinInstance = inSkin;
            // Moves the skin under inParent and zeroes its local transform, then records bone
            // names so the skin can later be bound to a skeleton in a different hierarchy.
            if (skinInstance)
            {
                skinInstance.transform.parent = inParent;
                skinInstance.transform.localPosition = Vector3.zero;
                skinInstance.transform.localRotation = Quaternion.identity;
                skinInstance.transform.localScale = Vector3.one;

                if (skinInstance.rootBone == null)
                {
                    rootBoneName = DefaultRootBone;
                }
                else
                {
                    rootBoneName = skinInstance.rootBone.name;
                }

                if (skinInstance.bones.Length > 0)
                {
                    boneNames = new string[skinInstance.bones.Length];
                    for (int i = 0; i < boneNames.Length; ++i)
                    {
                        // A null bone entry leaves a null name; AssignBones skips it, and that
                        // slot stays null in the new bone array.
                        if (skinInstance.bones[i] != null)
                        {
                            boneNames[i] = skinInstance.bones[i].name;
                        }
                    }
                }

                // Hidden until Attach is called with inVisible true.
                skinInstance.gameObject.SetActive(false);
                renderer = skinInstance;
            }
        }

        public MeshDetail(Transform inParent, MeshFilter inMeshFilter)
        {
            staticInstance = inMeshFilter;
            if(staticInstance)
            {
                staticInstance.transform.parent = inParent;
                staticInstance.transform.localPosition = Vector3.zero;
                staticInstance.transform.localRotation = Quaternion.identity;
                staticInstance.transform.localScale = Vector3.one;
                staticInstance.gameObject.SetActive(false);
                // GetComponent may return null when the filter's object has no Renderer.
                renderer = staticInstance.GetComponent<Renderer>();   
            }
        }

        /// <summary>
        /// Only one branch can apply, because a detail holds a single renderer kind.
        /// </summary>
        public void Destroy()
        {
            if (skinInstance)
            {
                GameObject.Destroy(skinInstance.gameObject);
            }
            else if (staticInstance)
            {
                GameObject.Destroy(staticInstance.gameObject);
            }
        }

        public bool AssignBones(Transform inRoot)
        {
            // Static meshes have no bones, so they count as bound.
            if (skinInstance == null)
            {
                return true;
            }

            if (inRoot == null)
            {
                return false;
            }

            // For example, rootBoneName "Bip001" selects the transform named "Bip001" found under
            // inRoot; every later bone search is made under that transform.
            Transform realRoot = rootBoneName.Length > 0 ? Utils.SearchHierarchyForBone(inRoot, rootBoneName, false) : inRoot;
            if (realRoot == null)
            {
                D.error("Object: " + skinInstance.name + " can not find the root bone: " + rootBoneName + " in hierarchy: " + inRoot.name);
                return false;
            }

            // Same length and order as boneNames, because SkinnedMeshRenderer.bones is matched to
            // the mesh's bone indices by position.
            Transform[] meshBones = new Transform[boneNames != null ? boneNames.Length : 0];
            for (int j = 0; j < meshBones.Length; ++j)
            {
                if (boneNames[j] == null || boneNames[j].Length <= 0)
                {
                    continue;
                }
                meshBones[j] = Utils.SearchHierarchyForBone(realRoot, boneNames[j], false);
                if (meshBones[j] == null)
                {
                    D.error("Object: " + skinInstance.name + " can not find the bone: " + boneNames[j] + " in hierarchy: " + realRoot.name);
                    // Returning before the assignments leaves the skin bound to its old bones when
                    // any name is missing.
                    return false;
                }
            }

            // Assigned only once every named bone has been found, so a skin is never half rebound.
            skinInstance.rootBone = realRoot;
            skinInstance.bones = meshBones;
            return true;
        }

        /// <summary>
        /// Shows or hides each wrapped object and moves it under inParent at zero local offset.
        /// Copying the parent's layer makes layer-based culling treat the mesh like its new parent;
        /// a null parent moves it to the scene root and keeps its layer.
        /// </summary>
        public void Attach(Transform inParent, bool inVisible)
        {
            if (skinInstance)
            {
                skinInstance.gameObject.SetActive(inVisible);
                skinInstance.transform.parent = inParent;
                if (inParent != null)
                {
                    skinInstance.gameObject.layer = inParent.gameObject.layer;
                }
                skinInstance.transform.localPosition = Vector3.zero;
                skinInstance.transform.localRotation = Quaternion.identity;
                skinInstance.transform.localScale = Vector3.one;
            }
            if (staticInstance)
            {
                staticInstance.gameObject.SetActive(inVisible);
                staticInstance.transform.parent = inParent;
                if (inParent != null)
                {
                    staticInstance.gameObject.layer = inParent.gameObject.layer;
                }
                staticInstance.transform.localPosition = Vector3.zero;
                staticInstance.transform.localRotation = Quaternion.identity;
                staticInstance.transform.localScale = Vector3.one;
            }
        }
    }
}
