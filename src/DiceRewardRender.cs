/*
 * Shows one reward icon of a point box, with three overlay markers and a click that reports the
 * render's index to listeners.
 */
using UnityEngine;

public class DiceRewardRender : MonoBehaviour
{
    public enum State
    {
        gray,
        selected,
        gotten
    }

    public ItemIconRenderer icon;
    public UILabel desc;
    public UISprite state_gray;
    public UISprite state_select;
    public UISprite state_gotten;

    public delegate void ClickEventHandler(int index);

    /// <summary>
    /// -1 until the owning slot assigns the render's array position.
    /// </summary>
    private int _index = -1;

    public event ClickEventHandler OnRewardClickHandler;

    public int Index
    {
        set
        {
            _index = value;
        }
    }

    public void ClearState()
    {
        state_gray.gameObject.SetActive(false);
        state_select.gameObject.SetActive(false);
        state_gotten.gameObject.SetActive(false);
    }

    /// <summary>
    /// Turns on only the chosen marker and leaves the others as they are, so callers run ClearState
    /// first.
    /// </summary>
    public void SetState(State state)
    {
        switch (state)
        {
            case State.gray:
                state_gray.gameObject.SetActive(true);
                break;
            case State.selected:
                state_select.gameObject.SetActive(true);
                break;
            case State.gotten:
                state_gotten.gameObject.SetActive(true);
                break;
        }
    }

    public void OnRewardClick()
    {
        // Clicks with no listener attached do nothing.
        if (OnRewardClickHandler != null)
            OnRewardClickHandler(_index);
    }
}
