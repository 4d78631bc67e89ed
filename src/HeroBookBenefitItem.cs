/*
 * Presents one benefit row: a description label whose text and colour callers set, plus a
 * separator line that the detail popup hides on the last row of each table.
 */
using UnityEngine;

public class HeroBookBenefitItem : MonoBehaviour
{
    [SerializeField]
    private UILabel _LabelDesc;
    [SerializeField]
    private GameObject _RootLine;

    public void SetData(string desc)
    {
        _LabelDesc.text = desc;
    }

    public void SetLineEnabled(bool enable)
    {
        _RootLine.SetActive(enable);
    }

    public void SetTextColor(Color color)
    {
        _LabelDesc.color = color;
    }
}
