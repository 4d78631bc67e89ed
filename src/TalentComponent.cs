/// <summary>
/// The rows of a report's lord talent benefits.
/// </summary>
public class TalentComponent : BenefitRowsComponent
{
    public override void Init()
    {
        TalentComponentData benefitData = data as TalentComponentData;
        if (benefitData != null)
        {
            ShowBenefits(benefitData.benefits);
        }
    }
}
