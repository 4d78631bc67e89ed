/*
 * Lazily created singleton that keeps every registered UIHideHelper and broadcasts hide, show,
 * instant show and instant hide to them. Removal is deferred: RemoveHelper only flags a helper,
 * and each broadcast first prunes flagged helpers.
 */
using System.Collections.Generic;

public class UIHideHelperManager
{
	List<UIHideHelper> allUIHelpers = new List<UIHideHelper>();
	List<UIHideHelper> allDeleting = new List<UIHideHelper>();
	static UIHideHelperManager m_Inst =null;
	public static UIHideHelperManager Instance
	{
		get
		{
			if(m_Inst == null)
			{
				m_Inst = new UIHideHelperManager();
			}
			return m_Inst;
		}
	}
	public void ShowHudUI()
	{
		UpdateList();
		foreach (var item in allUIHelpers)
		{
			item.Show();
		}
	}
	public void HideHudUI()
	{
		UpdateList();
        foreach (var item in allUIHelpers)
        {
            item.Hide();
        }
	}
	/// <summary>
	/// Clears the flag after RemoveHelper sets it, so a re-added helper survives pruning; the list
	/// is not checked for an existing entry.
	/// </summary>
	public void AddHelper(UIHideHelper helper)
	{
		RemoveHelper(helper);
		allUIHelpers.Add(helper);
		helper.NeedRemove = false;
	}
	public void RemoveHelper(UIHideHelper helper)
	{
		allDeleting.Add(helper);
		helper.NeedRemove = true;
    }

	public void BackToOriginal()
	{
		UpdateList();
		foreach (var item in allUIHelpers)
		{
			item.QuickShow();
		}
	}

	public void QuickHide()
	{
		UpdateList();
		foreach(var item in allUIHelpers)
		{
			item.QuickHide();
		}
	}

    /// <summary>
    /// Drops every helper whose NeedRemove is true; pruning runs only when something has been
    /// queued in allDeleting.
    /// </summary>
    private void UpdateList()
    {
		if (allDeleting.Count > 0)
		{
			allUIHelpers.RemoveAll(
						cur =>
						{
							return cur.NeedRemove;
						}
					);
		}
    }
}
