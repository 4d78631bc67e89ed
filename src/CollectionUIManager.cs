/// <summary>
/// Lazily created singleton that opens collection popups. The first OpenCollectionUI call loads
/// both prefab templates, and later calls reuse them until Dispose clears the templates and the
/// instance, so the next access starts fresh and reloads. CollectionRes uses the second template
/// and every other type the first.
/// </summary>
public class CollectionUIManager
{
    private const string path1 = "Prefab/City/CollectionUI";
    private const string path2 = "Prefab/City/CollectionResUI";
    private static CollectionUIManager _instance;
    private UnityEngine.GameObject template1;
    private UnityEngine.GameObject template2;
    public static CollectionUIManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CollectionUIManager();                
            }
            return _instance;
        }
    }

    bool inited = false;
    private void Init()
    {
        template1 = AssetManager.Instance.HandyLoad(path1,null) as UnityEngine.GameObject;
        template2 = AssetManager.Instance.HandyLoad(path2, null) as UnityEngine.GameObject;
    }

    public CollectionUI OpenCollectionUI(UnityEngine.Transform parent, CityCircleBtnPara para, CollectionUI.CollectionType ct = CollectionUI.CollectionType.TrainSoldier)
    {
        if(!inited)
        {
            inited = true;            
            Init();
        }
        var clsUI = parent.GetComponentInChildren<CollectionUI>();
        // A parent that already holds an active CollectionUI gets no second popup; the method
        // returns null, so callers must check the result.
        if(null != clsUI)
        {
            return null;
        }

        UnityEngine.GameObject go;
        CollectionUI cls;
        switch (ct)
        {
            case CollectionUI.CollectionType.TrainSoldier:
            case CollectionUI.CollectionType.IdleHint:
                go = Utils.DuplicateGOB(template1, parent);
                break;
            case CollectionUI.CollectionType.CollectionRes:
                go = Utils.DuplicateGOB(template2, parent);
                break;
            default:
                go = Utils.DuplicateGOB(template1, parent);
                break;

        }
        
        cls = go.GetComponent<CollectionUI>();
        // The popup is configured before Open positions it under the parent.
        cls.InitCollectionUI(para, ct);       
        cls.Open(parent);

        return cls;
    }

    internal void Dispose()
    {
        inited = false;
        template1 = null;
        template2 = null;
        // Managers handed out earlier keep their state; only the next Instance access builds a new
        // one.
        _instance = null;
    }

}
