/*
 * Builds a list of account-binding rows when the popup opens and tears them down when it closes.
 * UpdateUI asks AccountManager which login services may be shown and calls AddItem once for each
 * allowed service. AddItem instantiates the prefab under the grid, activates it, binds it to the
 * account type and records it in _totals, so OnClose can clear each row.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class AccountManagementPopup : Popup
{
    public AccountBindItem itemPrefab;
    public UIGrid grid;
    public UIScrollView scroll;

    /// <summary>
    /// Rows created by AddItem, kept so OnClose can call Clear on each of them before the list is
    /// emptied.
    /// </summary>
    List<AccountBindItem> _totals = new List<AccountBindItem>();

    public AccountManagementPopup()
    {
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        // Clear runs on every row before the list itself is emptied, so each row can release what
        // it holds while it is still reachable.
        for (var i = 0; i < _totals.Count; i++)
        {
            _totals[i].Clear();
        }
        _totals.Clear();
    }

    private void AddItem(Funplus.FunplusAccountType type)
    {
        var child = NGUITools.AddChild(grid.gameObject, itemPrefab.gameObject);
        NGUITools.SetActive(child, true);
        var item = child.GetComponent<AccountBindItem>();
        item.SetData(type);
        _totals.Add(item);
    }
    private void UpdateUI()
    {
        if (AccountManager.Instance.CanShowWechat())
            AddItem(Funplus.FunplusAccountType.FPAccountTypeWechat);

        if (AccountManager.Instance.CanShowFacebook())
            AddItem(Funplus.FunplusAccountType.FPAccountTypeFacebook);

        // Google Play appears only on Android and only when allowed. Game Center is added on
        // iPhone without any check, and neither appears on other platforms. Wechat, Facebook and
        // VK depend only on their own checks.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (AccountManager.Instance.CanShowGoolgePlay())
                AddItem(Funplus.FunplusAccountType.FPAccountTypeGooglePlus);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            AddItem(Funplus.FunplusAccountType.FPAccountTypeGameCenter);
        }

        if (AccountManager.Instance.CanShowVK())
            AddItem(Funplus.FunplusAccountType.FPAccountTypeVK);
    }

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(base.ID, null);
    }

    public void OnHelp()
    {
        AccountManager.Instance.ShowFASQs();
    }
}
