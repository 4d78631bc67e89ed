/// <summary>
/// Touch circle button that, when built active, also closes the kingdom touch circle on click by
/// adding a delegate to the base button's onClick.
/// </summary>
public class KingdomTouchCircleBtn : CityTouchCircleBtn 
{
	public override void Init (CityCircleBtnPara para)
	{
        base.Init (para);
        if (para.isActive)
        {
            EventDelegate closeFunc = new EventDelegate(KingdomTouchCircle.Instance, "Close");
            et.onClick.Add(closeFunc);
        }
	}

    protected override void Awake()
    {
        base.Awake();
    }

	void Update()
	{
       
	}
}
