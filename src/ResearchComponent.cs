/// <summary>
/// The rows of a report's research benefits.
/// </summary>
public class ResearchComponent : BenefitRowsComponent
{
    public override void Init()
    {
        ResearchComponentData benefitData = data as ResearchComponentData;
        if (benefitData != null)
        {
            ShowBenefits(benefitData.benefits);
        }
    }
}
