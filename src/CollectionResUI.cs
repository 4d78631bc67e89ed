/// <summary>
/// Collection popup that runs its action and closes as soon as a drag starts on it or a finger
/// hover enters it, not only on click. The hover handler is added in InitCollectionUI and removed
/// in Close, and OnDestroy goes through Close unless the engine is unavailable or shutting down.
/// Drag-start listeners are cleared first, so re-initialising never stacks the action twice.
/// </summary>
public class CollectionResUI : CollectionUI
{
    public override void Open(UnityEngine.Transform parent)
    {
        base.Open(parent);
    }

    public override void Close()
    {
        UI.UIManager.inst.cityCamera.LockInput = true;
        UI.UIManager.inst.GetComponent<FingerHoverDetector>().OnFingerHover -= OnHoverd;
        base.Close();
    }

    public override void InitCollectionUI(CityCircleBtnPara para, CollectionType ct)
    {
        base.InitCollectionUI(para, ct);
        et.onDragStart.Clear();
        et.onDragStart.Add(para.ed);
        et.onDragStart.Add(new EventDelegate(Close));
        UI.UIManager.inst.GetComponent<FingerHoverDetector>().OnFingerHover += OnHoverd;
    }

    private void OnHoverd(FingerHoverEvent eventData)
    {
        if(eventData.Phase == FingerHoverPhase.Enter && eventData.Selection == this.gameObject)
        {
            mPara.ed.Execute();
            Close();
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    private void OnDestroy()
    {
        if (!GameEngine.IsAvailable || GameEngine.IsShuttingDown)
        {            
            return;
        }
        Close();
    }
}
