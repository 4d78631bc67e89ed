/*
 * Shows one requirement description string in its label.
 */
using UnityEngine;

public class AllianceRequirementItem : MonoBehaviour
{
    public UILabel content;
    public void SetData(string data)
    {
        content.text = data;
    }
}
