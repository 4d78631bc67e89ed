/*
 * Dialog type with only an empty constructor; all behavior is inherited from UI.Dialog.
 */
using UnityEngine;
using DB;

public class PopupMonsterTileInfoResource : UI.Dialog
{
    public PopupMonsterTileInfoResource()
    {
        
    }
}
