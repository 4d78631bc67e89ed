/*
 * Lays out a fixed set of buttons by packing the active ones, in array order, into four preset
 * horizontal slots; ResetButtons makes every one active again.
 */
using UnityEngine;

public class ActionButtonMonitor : MonoBehaviour
{
    public GameObject[] items = null;
    readonly float[] fixedPos = new float[] { 405f, 140f, -125f, -390f};

    public void UpdateButtons() 
    {
        int count = 0;
        for (int i = 0; i < items.Length; i++) {
            if (items[i].activeSelf) {
                // Hidden items take no slot, so at most four items may be active at once.
                Utils.SetLPX(items[i], fixedPos[count]);
                count++;
            }            
        }
    }

    public void ResetButtons()
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i].SetActive(true);
        }
    }
}
