/*
 * Holds a reference to a construction dialog object; Start does nothing.
 */
using UnityEngine;

public class ConstructionDlgTest : MonoBehaviour 
{
    public GameObject mConstructionDlg;

	void Start () 
    {
    }
}
