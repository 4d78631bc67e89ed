/// <summary>
/// The rows of a report's equipment benefits.
/// </summary>
public class ScoutMailEquipmentComponent : BenefitRowsComponent
{
    public override void Init()
    {
        ScoutMailEquipmentComponentData benefitData = data as ScoutMailEquipmentComponentData;
        if (benefitData != null)
        {
            ShowBenefits(benefitData.benefits);
        }
    }
}
