/*
 * Reference-counts full-screen wait requests. Block and CancelBlock change a counter, and Check
 * then shows the "FullScreenWait" system blocker while the count is above zero and hides it
 * otherwise, doing nothing while GameEngine is not ready.
 */
using UI;
using UnityEngine;

public class RequestAssistant
{
    int _count;

    protected int BlockerNum
    {
        get { return _count; }
        set
        {
            if (_count != value)
            {
                _count = value;
            }

            if (_count < 0)
            {
                _count = 0;
            }
        }
    }

    public RequestAssistant()
    {
    }

    public void Block()
    {
        _count++;
        // Check runs after every change, so nested Block calls keep one blocker up until the same
        // number of CancelBlock calls. For example, two Blocks then one CancelBlock leaves a count
        // of 1 and the blocker still shown.
        Check();
    }

    void Check()
    {
        if (_count > 0)
        {
            if (GameEngine.IsReady())
            {
                UIManager.inst.ShowSystemBlocker("FullScreenWait");
            }
        }
        else
        {
            if (GameEngine.IsReady())
            {
                UIManager.inst.HideSystemBlocker("FullScreenWait");
            }
        }
    }

    public void ShowRetry()
    {
        GameObject obj = UIManager.inst.GetBlocker("FullScreenWait");
        if (obj != null)
        {
            FullScreenWait wait = obj.GetComponent<FullScreenWait>();
            wait.ShowRetry();
        }
    }

    public void CancelBlock()
    {
        _count--;
        Check();
    }

    public void ShowSystemBlocker(LoaderBatch info)
    {
        if (info.BlockScreen)
        {
            Block();
        }
    }

    public void HideSystemBlocker(LoaderBatch info)
    {
        if (info.BlockScreen)
        {
            CancelBlock();
        }
    }
}
