/*
 * A lightweight kingdom picker that shows and hides its own GameObject instead of going through
 * the dialog manager. OpenDialog can prefill the field from "curKing". Go validates the number,
 * hides the panel and hands the kingdom to onGotoK.
 */
using System.Collections;
using UnityEngine;
using DB;
using UI;

public class PopupWorldSearchCoordinates : MonoBehaviour
{
    public UIInput KInput;
    public UIButton GotoButton;

    public System.Action<int> onGotoK;

    void Start()
    {
        
    }

    void OnDestroy()
    {
        
    }

    public void OpenDialog(Hashtable param = null)
    {
        if (param != null)
            KInput.value = param["curKing"].ToString();

        gameObject.SetActive(true);
    }

    public void OnCloseButtonPressed()
    {
        Close();
    }

    public void OnBackButtonPressed()
    {
        UIManager.inst.BackToPreDlg();
    }

    public void OnGotoButtonPressed()
    {
        int k;
        // Non-numeric or out-of-range input keeps the panel open and puts focus back on the field.
        if (!int.TryParse(KInput.value, out k) || k < 0 || k > (int) PVPMapData.MapData.TilesPerKingdom.x)
        {
            KInput.isSelected = true;
            return;
        }

        Close();

        if (onGotoK != null)
        {
            onGotoK(k);
        }
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }
}
