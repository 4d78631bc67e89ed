/*
 * Holds inspector references only: an icon, a text label, confirmed and unconfirmed markers, and a
 * get-more button.
 */
using UnityEngine;
public class DragonSkillRequire : MonoBehaviour {

    public UITexture iconTexture;
    public UILabel contentLabel;
    public GameObject confirmGameobjcet;
    public GameObject unconfirmGameobject;
    public UIButton getMoreButton;

}
