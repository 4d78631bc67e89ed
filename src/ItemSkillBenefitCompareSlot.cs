/*
 * Row comparing one property before and after a change. Setup fills in the icon, name and both
 * values, then sets colours and font sizes by direction and links the row's drag handler to the
 * given scroll view.
 */
using System;
using UnityEngine;

public class ItemSkillBenefitCompareSlot : MonoBehaviour
{
    [SerializeField]
    private Panel panel;

    private static Color INCREASED_COLOR = Color.green;
    private static Color DECREASED_COLOR = Color.red;
    
    public void Setup(PropertyDefinition info, string beforeValue, string afterValue, bool isIncreased, UIScrollView scrollView)
    {
        panel.icon.spriteName = info.Image;
        panel.title.text = info.Name;
        panel.beforeValue.text = beforeValue;
        panel.afterValue.text = afterValue;
        // Increased: the arrow turns to 90 degrees, everything is green, and the after value is
        // larger (60 against 45). Decreased: the arrow turns to -90, everything is red, and the
        // before value is larger.
        if (isIncreased)
        {
            panel.arrowIcon.transform.localRotation = Quaternion.Euler(0, 0, 90.0f);
            panel.arrowIcon.color = INCREASED_COLOR;
            panel.beforeValue.color = INCREASED_COLOR;
            panel.beforeValue.fontSize = 45;
            panel.afterValue.color = INCREASED_COLOR;
            panel.afterValue.fontSize = 60;
        }
        else
        {
            panel.arrowIcon.transform.localRotation = Quaternion.Euler(0, 0, -90.0f);
            panel.arrowIcon.color = DECREASED_COLOR;
            panel.beforeValue.color = DECREASED_COLOR;
            panel.beforeValue.fontSize = 60;
            panel.afterValue.color = DECREASED_COLOR;
            panel.afterValue.fontSize = 45;
        }
        // Lets dragging this row scroll the list that holds it.
        panel.dragScrollView.scrollView = scrollView;
    }

    [System.SerializableAttribute]
    protected class Panel
    {
        public UISprite icon;
        public UISprite affectIcon;
        public UILabel title;
        public UILabel beforeValue;
        public UILabel afterValue;
        public UISprite arrowIcon;
        public UIDragScrollView dragScrollView;
    }
}
