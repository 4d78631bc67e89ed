using UnityEngine;

/// <summary>
/// The loading screen shown while the dragon knight's dungeon loads (a system blocker): Show
/// splits it into steps, each Add fills one step of the bar, and the screen goes once every step
/// is done; ShowTip says what is loading.
/// </summary>
public class LoadingScreenDivide : UI.SystemBlocker
{
    public const string BLOCKER_NAME = "LoadingScreenDivide";

    public UISlider progressBar;
    public UILabel tip;

    private int _total;
    private int _done;

    /// <summary>
    /// The screen, made (and shown) on first use.
    /// </summary>
    public static LoadingScreenDivide Instance
    {
        get
        {
            GameObject go = UI.UIManager.inst.GetBlocker(BLOCKER_NAME);
            if (go == null)
            {
                UI.UIManager.inst.ShowSystemBlocker(BLOCKER_NAME);
                go = UI.UIManager.inst.GetBlocker(BLOCKER_NAME);
            }
            return go != null ? go.GetComponent<LoadingScreenDivide>() : null;
        }
    }

    public void Show(int steps)
    {
        _total = Mathf.Max(1, steps);
        _done = 0;
        UI.UIManager.inst.ShowSystemBlocker(BLOCKER_NAME);
        SetProgress();
    }

    public void Add()
    {
        _done++;
        SetProgress();
        if (_done >= _total)
            UI.UIManager.inst.HideSystemBlocker(BLOCKER_NAME);
    }

    public void ShowTip(string text)
    {
        if (tip != null)
            tip.text = text;
    }

    private void SetProgress()
    {
        if (progressBar != null)
            progressBar.value = _total > 0 ? Mathf.Clamp01(_done / (float)_total) : 0f;
    }
}
