/*
 * Shows the player's profile and the list of linked login accounts, with buttons for account
 * management, switching and starting a new game. On open it asks the server to sync accounts,
 * refills AccountManager from the reply, then fills the profile labels and rebuilds the account
 * rows. While open it listens to AccountManager's bind, unbind and Facebook data events and
 * rebuilds the rows each time. OnClose unsubscribes and releases the portrait texture. Starting a
 * new game goes through one or two warnings before AccountManager.Signup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AccountDialog : UI.Dialog
{
    public UITexture m_PlayerIcon;
    public UILabel m_PlayerName;
    public UILabel m_KingdomName;
    public UILabel m_CityLevel;
    public GameObject m_BindingPrefab;
    public UIGrid m_BindingGrid;

    private List<AccountBindInfoRenderer> m_ItemList = new List<AccountBindInfoRenderer>();

    /// <summary>
    /// Set in OnDestroy so that a server reply arriving after the dialog is gone does not touch
    /// destroyed labels.
    /// </summary>
    private bool isDestroy;

    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        RequestManager.inst.SendRequest("player:syncAccounts", null, delegate (bool arg1, object arg2)
        {
            if (isDestroy)
            {
                return;
            }

       	    if (arg1)
       	    {
                // The local account list is replaced only on success; on failure UpdateUI still
                // runs with whatever AccountManager already held.
                AccountManager.Instance.ClearAccounts();
       	        var accounts = arg2 as Hashtable;

       	        // The reply carries up to five numbered slots. A slot is used only when both its
       	        // name and type are non-null. The modification time defaults to 0 when it is
       	        // missing or not an integer, so a slot with name x, type t and mtime abc becomes
       	        // AddAccount(x, t, 0).
       	        for (int i = 1; i <= 5; i++)
       	        {
          	        string nameKey = "account_name_" + i;
                    string typeKey = "account_type_" + i;
                    string mtimeKey = "account_mtime_" + i;

            	    if (accounts.ContainsKey(nameKey) && accounts[nameKey] != null && accounts.ContainsKey(typeKey) && accounts[typeKey] != null)
            	    {
               	        string name = accounts[nameKey].ToString();
                        string type = accounts[typeKey].ToString();

                        int mTime = 0;
                        if(accounts[mtimeKey] != null)
                        {
                            string strTime = accounts[mtimeKey].ToString();
                            int.TryParse(strTime, out mTime);
                        }
                        AccountManager.Instance.AddAccount(name, type, mTime);
            	    }
       		    }
        	}
        	UpdateUI();
        }, true);
    }

    void OnDestroy()
    {
        isDestroy = true;
    }

    private void UpdateUI()
    {
        DB.UserData userData = PlayerData.inst.userData;
        DB.CityData cityData = PlayerData.inst.playerCityData;
        DB.AllianceData alliance = PlayerData.inst.allianceData;

        CustomIconLoader.Instance.requestCustomIcon(m_PlayerIcon, userData.PortraitIconPath, userData.Icon, false);

        string nameText = userData.userName;
        if(alliance != null)
        {
            // With an alliance, the name is the acronym in parentheses followed by the user name:
            // acronym ABC and user Rex give (ABC)Rex.
            nameText = string.Format("({0}){1}", alliance.allianceAcronym, userData.userName);
        }
   
        m_PlayerName.text = nameText;

        Dictionary<string, string> param = new Dictionary<string, string>();
        // The localized account_kingdom text receives the world id as its parameter named 0.
        param.Add("0", PlayerData.inst.userData.world_id.ToString());
        m_KingdomName.text = I2.Loc.ScriptLocalization.GetWithPara("account_kingdom", param);
        m_CityLevel.text = I2.Loc.ScriptLocalization.Get("account_stronghold_level") + " " + cityData.level;

        UpdateAccount();
        // Subscribed here, after the first rebuild, and removed in OnClose.
        AddEventHandler();
    }

    public override void OnClose(UI.UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        BuilderFactory.Instance.Release(m_PlayerIcon);
        RemoveEventHandler();
    }

    private void ClearAccount()
    {
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            AccountBindInfoRenderer accountItem = m_ItemList[i];
            // Detaching and hiding come first because Destroy takes effect only at the end of the
            // frame. Without them, the grid's Reposition in the same UpdateAccount would still lay
            // out the old rows.
            accountItem.transform.parent = null;
            accountItem.gameObject.SetActive(false);
            GameObject.Destroy(accountItem.gameObject);
        }
        m_ItemList.Clear();
    }

    private void AddEventHandler()
    {
        AccountManager.Instance.OnGetFacebookDataSuccess += OnBindAccountSuccessHandler;
        AccountManager.Instance.OnBindAccountSuccess += OnBindAccountSuccessHandler;
        AccountManager.Instance.OnUnBindAccountSuccess += OnBindAccountSuccessHandler;
    }

    private void OnBindAccountSuccessHandler()
    {
        UpdateAccount();
    }

    private void RemoveEventHandler()
    {
        AccountManager.Instance.OnGetFacebookDataSuccess -= OnBindAccountSuccessHandler;
        AccountManager.Instance.OnBindAccountSuccess -= OnBindAccountSuccessHandler;
        AccountManager.Instance.OnUnBindAccountSuccess -= OnBindAccountSuccessHandler;
    }

    private void UpdateAccount()
    {
        // Rows are rebuilt from scratch in a fixed order: Facebook, then Google Play on Android or
        // Game Center on iPhone, then VK, then WeChat. Each row is shown only when its CanShow
        // check passes, except Game Center, which is always shown on iPhone. An unbound account
        // shows the localized not-bound text in place of a name.
        ClearAccount();
            
        if (AccountManager.Instance.CanShowFacebook())
        {
            if (AccountManager.Instance.IsBind(Funplus.FunplusAccountType.FPAccountTypeFacebook))
            {
                AddItem(GetTypeName(Funplus.FunplusAccountType.FPAccountTypeFacebook), AccountManager.Instance.GetAccountName(Funplus.FunplusAccountType.FPAccountTypeFacebook));
            }
            else
            {
                AddItem(GetTypeName(Funplus.FunplusAccountType.FPAccountTypeFacebook), I2.Loc.ScriptLocalization.Get("account_not_bound_status"));
            }
        }


        if (Application.platform == RuntimePlatform.Android)
        {
            if (AccountManager.Instance.CanShowGoolgePlay())
            {
                if (AccountManager.Instance.IsBind(Funplus.FunplusAccountType.FPAccountTypeGooglePlus))
                {
                    AddItem(GetTypeName(Funplus.FunplusAccountType.FPAccountTypeGooglePlus), AccountManager.Instance.GetAccountName(Funplus.FunplusAccountType.FPAccountTypeGooglePlus));
                }
                else
                {
                    AddItem(GetTypeName(Funplus.FunplusAccountType.FPAccountTypeGooglePlus), I2.Loc.ScriptLocalization.Get("account_not_bound_status"));
                }
            }
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (AccountManager.Instance.IsBind(Funplus.FunplusAccountType.FPAccountTypeGameCenter))
            {
                AddItem(GetTypeName(Funplus.FunplusAccountType.FPAccountTypeGameCenter), AccountManager.Instance.GetAccountName(Funplus.FunplusAccountType.FPAccountTypeGameCenter));
            }
            else
            {
                AddItem(GetTypeName(Funplus.FunplusAccountType.FPAccountTypeGameCenter), I2.Loc.ScriptLocalization.Get("account_not_bound_status"));
            }
        }

        if (AccountManager.Instance.CanShowVK())
        {
            if (AccountManager.Instance.IsBind(Funplus.FunplusAccountType.FPAccountTypeVK))
            {
                AddItem(GetTypeName(Funplus.FunplusAccountType.FPAccountTypeVK), AccountManager.Instance.GetAccountName(Funplus.FunplusAccountType.FPAccountTypeVK));
            }
            else
            {
                AddItem(GetTypeName(Funplus.FunplusAccountType.FPAccountTypeVK), I2.Loc.ScriptLocalization.Get("account_not_bound_status"));
            }
        }

        if (AccountManager.Instance.CanShowWechat())
        {
            if (AccountManager.Instance.IsBind(Funplus.FunplusAccountType.FPAccountTypeWechat))
            {
                AddItem(GetTypeName(Funplus.FunplusAccountType.FPAccountTypeWechat), AccountManager.Instance.GetAccountName(Funplus.FunplusAccountType.FPAccountTypeWechat));
            }
            else
            {
                AddItem(GetTypeName(Funplus.FunplusAccountType.FPAccountTypeWechat), I2.Loc.ScriptLocalization.Get("account_not_bound_status"));
            }
        }

        // Reposition runs once, after all rows are added, so the grid lays them out together.
        m_BindingGrid.Reposition();
    }

    private string GetTypeName(Funplus.FunplusAccountType type)
    {
        switch (type)
        {
            case Funplus.FunplusAccountType.FPAccountTypeFacebook:
                return I2.Loc.ScriptLocalization.Get("account_facebook");
            case Funplus.FunplusAccountType.FPAccountTypeGameCenter:
                return I2.Loc.ScriptLocalization.Get("account_gamecenter");
            case Funplus.FunplusAccountType.FPAccountTypeVK:
                return I2.Loc.ScriptLocalization.Get("account_vk");
            case Funplus.FunplusAccountType.FPAccountTypeGooglePlus:
                return I2.Loc.ScriptLocalization.Get("account_googleplay");
            case Funplus.FunplusAccountType.FPAccountTypeWechat:
                return I2.Loc.ScriptLocalization.Get("account_wechat");
            default:
                // An empty name makes AddItem skip the row.
                return string.Empty;
        }
    }

    private void AddItem(string type, string id)
    {
        // Skips the row when the type name or the id is empty, so a bound account whose name comes
        // back empty is left out of the list.
        if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(id))
        {
            return;
        }

        GameObject item = GameObject.Instantiate(m_BindingPrefab) as GameObject;
        if (item)
        {
            // Activated explicitly so the copy shows even when the prefab itself is kept inactive.
            item.SetActive(true);
            item.transform.parent = m_BindingGrid.transform;
            // Setting transform.parent keeps the world scale, so the local scale is reset to match
            // the grid.
            item.transform.localScale = Vector3.one;
            // The prefab must carry an AccountBindInfoRenderer, or the SetAccount call below
            // throws.
            var infoRenderer = item.GetComponent<AccountBindInfoRenderer>();
            infoRenderer.SetAccount(type, id);
            m_ItemList.Add(infoRenderer);
        }
    }

    public void OnAccountManagement()
    {
        UI.UIManager.inst.OpenPopup("Account/AccountManagementPopup", null);
    }

    public void OnSwitchAccount()
    {
        UI.UIManager.inst.OpenPopup("Account/AccountSwitchPopup", null);
    }

    public void OnStartNewGame()
    {
        string wContent = string.Empty;
        // A player with bound accounts gets one warning before Signup; a player without them gets
        // a second warning, through AgainConfirm, before Signup runs.
        if (AccountManager.Instance.HadBindInfo())
        {
            wContent = I2.Loc.ScriptLocalization.Get("account_warning_bound_new_game_description");
            Utils.ShowWarning(wContent, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, ConfirmSignupGame);
        }
        else
        {
            wContent = I2.Loc.ScriptLocalization.Get("account_warning_not_bound_switch_description");
            Utils.ShowWarning(wContent, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, AgainConfirm);
        }
    }

    private void AgainConfirm()
    {
        string wContent = I2.Loc.ScriptLocalization.Get("account_warning_not_bound_reset_description");
        Utils.ShowWarning(wContent, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, ConfirmSignupGame);
    }

    private void ConfirmSignupGame()
    {
        AccountManager.Instance.Signup();
    }
}
