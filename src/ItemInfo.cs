/*
 * Copies a Data's name and sprite name onto the label and sprite.
 */
using UnityEngine;

public class ItemInfo : MonoBehaviour {
    public UILabel name;
    public UISprite icon;

    public class Data
    {
        public string name;
        public string icon;
    }

    public void SeedData(Data d)
    {
        name.text = d.name;
        icon.spriteName = d.icon;
    }
}
