/// <summary>
/// City popup button configured from a CityCircleBtnPara: InitCollectionUI sets the sprite, click
/// actions and an optional attachment, then Open shifts it 5 units back on local z and calls
/// ChangeParentBCSts(false), which Close reverses with true before destroying the object. Update
/// calls ScaleInCity every frame while it exists.
/// </summary>
public class CollectionUI : CityTouchCircleBtn, IRecycle
{
    protected CityCircleBtnPara mPara;

    public enum CollectionType
    {
        TrainSoldier,
        TrainDefence,
        CollectionRes,
        IdleHint,
    }
    private CollectionType ct;

    public override void Open(UnityEngine.Transform parent)
    {
        base.Open(parent);
        var pos = transform.localPosition;
        pos.z += -5;
        transform.localPosition = pos;
        ChangeParentBCSts(false);
    }

    public override void Close()
    {
        base.Close();
        ChangeParentBCSts(true);
        gameObject.SetActive(false);
        // Destroy is deferred, so deactivating and detaching first keeps the object out of its
        // parent's hierarchy for the rest of the frame, and a GetComponentInChildren check on the
        // parent no longer finds it.
        this.transform.parent = null;
        UnityEngine.Object.Destroy(this.gameObject);
    }

    public virtual void InitCollectionUI(CityCircleBtnPara para,CollectionType ct)
    {
        mPara = para;
        AdjustAtlas(esPair[para.at]);
        useUS.spriteName = para.spritename;
        et.onClick.Clear();
        et.onClick.Add(para.ed);
        if (para.closeAfterClick)
        {
            // Added after para.ed, so the action is queued before Close.
            et.onClick.Add(new EventDelegate(Close));
        }
        this.ct = ct;
        if(null!= para.attachment)
        {
            var atm = Utils.DuplicateGOB(para.attachment,this.transform);
            atm.name = attatchname;
            var atmCom = atm.GetComponent<CityTouchCircleBtnAttachment>();
            if(null != atmCom)
            {
                atmCom.SeedData(para.attachmentpara);
            }
        }
    }

    public void SetSmallCollider()
    {
        UnityEngine.BoxCollider boxCol = GetComponent<UnityEngine.BoxCollider>();
        boxCol.center = new UnityEngine.Vector3(0f, 260f, 0f);
        boxCol.size = new UnityEngine.Vector3(200f, 200f, 0f);
    }

    public CollectionType CT
    {
        get
        {
            return ct;
        }
    }

    public void OnInitialize()
    {
    }

    public void OnFinalize()
    {
    }

    protected override void Awake()
    {
        base.Awake();
    }

    void Update()
    {
        ScaleInCity();
    }
}
