/*
 * Wraps a UIButtonBar and forwards its selected index to OnSelectedHandler; SelectedIndex reads
 * and writes the bar's index directly.
 */
using System;
using UnityEngine;

public class EquipmentTreasuryTabBar : MonoBehaviour
{
    public System.Action<int> OnSelectedHandler;
    public UIButtonBar bar;
    private void OnEnable()
    {
        // Subscribed on enable and removed on disable, so the handler is attached once and a
        // disabled bar forwards nothing.
        bar.OnSelectedHandler += ButtonBarClickHandler;
    }

    private void OnDisable()
    {
        bar.OnSelectedHandler -= ButtonBarClickHandler;
    }

    private void ButtonBarClickHandler(int index)
    {
        if (OnSelectedHandler != null)
        {
            OnSelectedHandler(index);
        }
    }

    public int SelectedIndex
    {
        get { return bar.SelectedIndex; }
        set
        {
            bar.SelectedIndex = value;
        }
    }
}
