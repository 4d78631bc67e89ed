using UnityEngine;

/// <summary>
/// One bonus row of an equipment set panel: how many pieces of the set the bonus needs against
/// how many are worn, and the benefit, in the "on" colour once enough pieces are worn.
/// </summary>
public class EquipmentSuitBenefitItem : MonoBehaviour
{
    [SerializeField]
    private UILabel _labelCondition;
    [SerializeField]
    private UILabel _labelBenefit;
    [SerializeField]
    private Color _BenefitOnColor = Color.green;
    [SerializeField]
    private Color _BenefitOffColor = Color.gray;

    public void SetData(Benefits.BenefitValuePair benefit, int numberRequired, int currentAmount)
    {
        bool reached = currentAmount >= numberRequired;
        Color color = reached ? _BenefitOnColor : _BenefitOffColor;
        _labelCondition.text = string.Format("({0}/{1})", Mathf.Min(currentAmount, numberRequired), numberRequired);
        _labelCondition.color = color;
        _labelBenefit.text = benefit.ToString();
        _labelBenefit.color = color;
    }
}
