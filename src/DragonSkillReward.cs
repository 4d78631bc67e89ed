/*
 * Holds inspector references only: an icon, a content label and a value label.
 */
using UnityEngine;
public class DragonSkillReward : MonoBehaviour {

    public UITexture iconTextrue;
    public UILabel contentLabel;
    public UILabel valueLabel;

}
