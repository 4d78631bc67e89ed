/*
 * Serializable pairing of a slider with its accompanying text label.
 */
using UnityEngine;
using UI;

[System.Serializable]
public class PlayerProfileSlider
{
    public UISlider slider;
    public UILabel contextLable;
}
