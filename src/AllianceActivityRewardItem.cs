/*
 * Empty MonoBehaviour with an explicit parameterless constructor and no behaviour.
 */
using UnityEngine;

public class AllianceActivityRewardItem : MonoBehaviour
{
    public AllianceActivityRewardItem()
    {
    }
}
