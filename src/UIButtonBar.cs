/*
 * Tab bar built from pairs of GameObjects: for tab n, buttons[2n] is its normal look and
 * buttons[2n+1] its selected look. A click finds the raw index of the clicked object. If a lock
 * handler is registered for that index it runs instead of selecting; otherwise tab index/2 is
 * selected. Setting SelectedIndex to a new value redraws every pair and calls OnSelectedHandler.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

public class UIButtonBar : MonoBehaviour
{
    public Action<int> OnSelectedHandler;

    public GameObject[] buttons;

    private int _selectedIndex = -1;

    public int SelectedIndex
    {
        set
        {
            if (_selectedIndex != value)
            {
                _selectedIndex = value;
                ResetButton();
                if (OnSelectedHandler != null)
                {
                    OnSelectedHandler(_selectedIndex);
                }
            }
        }
        get
        {
            return _selectedIndex;
        }
    }

    private Dictionary<int, Action> lockHandlers = new Dictionary<int, Action>();
    /// <summary>
    /// Only the first handler for an index is kept. Lock keys are raw button indices, not tab
    /// indices.
    /// </summary>
    public void AddLock(int index, Action handler)
    {
        if (!lockHandlers.ContainsKey(index))
        {
            lockHandlers.Add(index, handler);
        }
    }

    public void Clear()
    {
        lockHandlers.Clear();
    }

    public void OnClickHandler(GameObject go)
    {
        int index = -1;
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i] == go)
            {
                index = i;
                break;
            }
        }

        if (lockHandlers.ContainsKey(index))
        {
            lockHandlers[index]();
            return;
        }
        // A GameObject not found in buttons leaves index at -1, which integer division turns into
        // tab 0.
        index = index / 2;

        SelectedIndex = index;

    }

    private void ResetButton()
    {
        for (int i = 1; i < buttons.Length; i += 2)
        {
            NGUITools.SetActive(buttons[i], false);
            NGUITools.SetActive(buttons[i - 1], true);
        }
        // Every pair is first reset to its normal look, then the selected pair is swapped,
        // provided its first element exists.
        if (SelectedIndex > -1 && buttons.Length > SelectedIndex * 2)
        {
            int index = SelectedIndex * 2;

            NGUITools.SetActive(buttons[index], false);
            NGUITools.SetActive(buttons[index + 1], true);
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
