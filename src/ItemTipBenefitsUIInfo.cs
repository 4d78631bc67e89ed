using UnityEngine;

/// <summary>
/// Item tip benefits UI info.
/// </summary>
public class ItemTipBenefitsUIInfo : MonoBehaviour
{
}
