/*
 * On click, opens HelpPopup with this component's ID unless useDefaultClickHandle has been turned
 * off.
 */
using UnityEngine;
using UI;

// The script for the help button
public class HelpBtnComponent : MonoBehaviour
{
    public string ID = "Default";

    public bool useDefaultClickHandle = true;

    public void OnClick()
    {
        if (useDefaultClickHandle)
        {
            UIManager.inst.OpenPopup("HelpPopup", new HelpPopup.Parameter { id = ID });
        }
    }
}
