/*
 * Row showing one property bonus, looked up by internal id in ConfigManager's property table, with
 * its drag handler linked to a scroll view.
 */
using System;
using UnityEngine;

public class ItemSkillBenefitSlot : MonoBehaviour
{
    [SerializeField]
    private Panel panel;
    
    public void SetScrollView(UIScrollView scrollView)
    {
        panel.dragScrollView.scrollView = scrollView;
    }
    
    public void Setup(int propertyInternalID, string modifier)
    {
        // An unknown id leaves the labels and image as they were. The modifier is shown with a
        // plus prefix, so "5%" becomes "+5%".
        if (ConfigManager.inst.DB_Properties.Contains(propertyInternalID))
        {
            panel.title.text = ConfigManager.inst.DB_Properties[propertyInternalID].Name;
            panel.backgroundImage.spriteName = ConfigManager.inst.DB_Properties[propertyInternalID].Image;
            panel.value.text = "+" + modifier;
        }
    }

    [System.SerializableAttribute]
    protected class Panel
    {
        public UILabel title;
        public UILabel value;
        public UISprite icon;
        public UISprite backgroundImage;
        public UIDragScrollView dragScrollView;
    }
}
