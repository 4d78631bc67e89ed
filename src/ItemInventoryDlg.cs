/*
 * Empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;
using DB;

public class ItemInventoryDlg : MonoBehaviour
{
    
}
