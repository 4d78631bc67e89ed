/*
 * Queues toast requests and shows them one at a time. AddToast only appends to a per-frame buffer;
 * LateUpdate moves that buffer into the play list, sorted by priority when several arrived, so a
 * priority set through the returned handle in the same frame still counts. Update builds the head
 * entry's registered prefab, seeds and plays it and polls its flags. On finish it reseeds the same
 * instance for a following toast of the same type or destroys it, then removes the head.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ToastManager : MonoBehaviour
{
    public enum Mode
    {
        Serial,
        Parallel
    }

    #region public remote interface

    /// <summary>
    /// toast type names defined here.
    /// </summary>
    public const string BASIC_TOAST = "BASIC_TOAST";
    public const string LVLUP_TOAST = "LVLUP_TOAST";
    public const string WARN_TOAST = "WARN_TOAST";

    /// <summary>
    /// One request: a registered type name, the untyped args passed to SeedData, and a sort
    /// priority defaulting to 0.
    /// </summary>
    public class ToastBlock
    {
        public ToastBlock(string type, System.Object args)
        {
            this.toastType = type;
            this.args = args;
        }

        public string toastType;
        public System.Object args;

        int _toastPriority;

        public int toastPriority
        {
            set
            {
                _toastPriority = value;
            }
            get
            {
                return _toastPriority;
            }
        }
    };

    // for client to set priority
    public class ToastHandle
    {
        private ToastBlock myToast;
        public ToastHandle(ToastBlock t)
        {
            myToast = t;
        }

        /// <summary>
        /// Only affects order while the block is still in the per-frame buffer; the play list is
        /// never re-sorted.
        /// </summary>
        public void SetPriority(int prio)
        {
            myToast.toastPriority = prio;
        }
    }

    // for client to register
    public void RegisterDialogTemplate(string type, string preferbPath)
    {
        // Dictionary.Add throws on a type registered twice, including the three registered in
        // Awake.
        _template.Add(type, preferbPath);
    }
    #endregion


    void SortAndAddQueuedToasts()
    {
        // OrderByDescending is stable, so equal priorities keep arrival order; e.g. priorities 0,
        // 5, 0 land as 5, 0, 0.
        var orderedResult = _oneFrameSortQueue.OrderByDescending(t => t.toastPriority);
        foreach (var item in orderedResult)
        {
            _list.AddLast(item);
            // Fires once, when a toast instance is current and the list just gained its second
            // entry, so that toast shortens its hold.
            if (_list.Count == 2 && currentToast != null)
            {
                currentToast.Interrupted();
            }
        }
        _oneFrameSortQueue.Clear();
    }

    void LateUpdate()
    {
        // A single arrival skips the sort and never calls Interrupted.
        if(_oneFrameSortQueue.Count == 1)
        {
            foreach (var item in _oneFrameSortQueue)
            {
                _list.AddLast(item);
            }
            _oneFrameSortQueue.Clear();
        }
        else if(_oneFrameSortQueue.Count > 1)
        {
            SortAndAddQueuedToasts();
        }
    }

    #region Singleton pattern

    static ToastManager _instance = null;

    void Awake()
    {
        // A second instance logs an error and destroys its own object, leaving the first in place.
        if (_instance != null && _instance != this)
        {
            Debug.LogError("There should be only one QueueDialogManager instance.");
            Destroy(gameObject);
            return;
        }
        _instance = this;
        _list = new LinkedList<ToastBlock>();
        _template = new Dictionary<string, string>();
        _oneFrameSortQueue = new LinkedList<ToastBlock>();
        // pre-load some specific toasts;
        RegisterDialogTemplate(ToastManager.BASIC_TOAST, "Prefab/ToastPrefab/StandardToast");
        RegisterDialogTemplate(ToastManager.LVLUP_TOAST, "Prefab/ToastPrefab/LevelUpToast");
        RegisterDialogTemplate(ToastManager.WARN_TOAST, "Prefab/ToastPrefab/WarningToast");
    }

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>
    /// The instance.
    /// </value>
    public static ToastManager Instance
    {
        get
        {
            if (null == _instance)
            {
                D.error("QueueDialogManager haven't been created yet.");
            }
            return _instance;
        }
    }
    #endregion

    LinkedList<ToastBlock> _list;
    LinkedList<ToastBlock> _oneFrameSortQueue;
    Dictionary<string, string> _template;

    ToastDialog currentToast;

    ToastDialog GetDialogTemplate(string type)
    {
        string rtemplate = null;
        Object tmp = null;
        ToastDialog rt = null;

        // An unregistered type yields null; Update then returns and retries the same head next
        // frame.
        _template.TryGetValue(type, out rtemplate);
        if (rtemplate != null)
        {
            tmp = AssetManager.Instance.HandyLoad(rtemplate, null);

            rt = (Object.Instantiate(tmp) as GameObject).GetComponent<ToastDialog>();
            if (null == rt)
            {
                Debug.LogWarning("null inst!!!");
                return null;
            }
            rt.transform.parent = UIManager.inst.ui2DOverlayCamera.transform;
            rt.transform.localScale = Vector3.one;
        }

        return rt;
    }

    public ToastHandle AddToast(string type, object args)
    {
        ToastBlock toast = new ToastBlock(type, args);
        _oneFrameSortQueue.AddLast(toast);

        return new ToastHandle(toast);
    }

    public ToastHandle AddBasicToast(string imagePath, string title, string content)
    {
        ToastArgs args = new ToastArgs(new ToastData() { icon = imagePath, title = title, content = content }, null);
        return AddToast(BASIC_TOAST, args);
    }

    public ToastHandle AddBasicToast(string identifier, params string[] args)
    {
        // Args are key, value pairs, e.g. ("id", "n", "3") builds {n: 3}; an odd count logs and
        // returns null, and a repeated key throws in Dictionary.Add.
        if (args != null && args.Length % 2 == 1)
        {
            Debug.LogError("Argument list must be even");
            return null;
        }

        var dbData = ConfigManager.inst.DB_Toast.GetData(identifier);
        if (dbData == null)
        {
        	Debug.LogError("Failed to get toast identifier '" + identifier + "'");
            return null;
        }

        Dictionary<string, string> paralist = new Dictionary<string, string>();
        if (args != null) {
            for (int i = 0; i < args.Length; i += 2)
            {
                paralist.Add(args[i], args[i + 1]);
            }
        }

        ToastArgs argsNew = new ToastArgs(dbData, paralist);
        return AddToast(BASIC_TOAST, argsNew);
    }

    public ToastHandle AddBasicToast(string identifier)
    {
        // The null binds as the params array itself, so the other overload builds an empty,
        // non-null dictionary and StandardToast takes its parameterised lookup.
        return AddBasicToast(identifier, null);
    }

    void UnloadCurToast()
    {
        // Deactivated and unparented first, because Destroy only takes effect at the end of the
        // frame.
        currentToast.gameObject.SetActive(false);
        currentToast.transform.parent = null;
        Object.Destroy(currentToast.gameObject);
        currentToast = null;
    }
    void Update()
    {
        if (_list.Count == 0)
        {
            return;
        }

        if (null == currentToast)
        {
            currentToast = GetDialogTemplate(_list.First.Value.toastType);

            if (null != currentToast)
            {
                currentToast.Init();
                currentToast.SeedData(_list.First.Value.args);
            }
            else
            {
                return;
            }
        }

        if (null != currentToast)
        {
            if (!currentToast.isplaying && !currentToast.played)
            {
                // A waiting successor makes the current toast use the shorter FastPlay hold.
                if (_list.Count > 1)
                {
                    currentToast.FastPlay();
                }
                else
                {
                    currentToast.Play();
                }
            }

            if (currentToast.isplaying)
            {
                return;
            }
            else if (!currentToast.isplaying && currentToast.played)
            {
                // E.g. [basic A, basic B] reuses the instance, running Init and SeedData with B's
                // args before A is removed, so the next Update plays B; [basic, level-up] destroys
                // it instead.
                bool batch = _list.Count > 1 && _list.First.Next.Value.toastType == _list.First.Value.toastType;
                if (batch)
                {
                    currentToast.Init();
                    currentToast.SeedData(_list.First.Next.Value.args);
                }
                else
                {
                    UnloadCurToast();
                }
                _list.RemoveFirst();
            }
        }
    }
}
