/*
 * Drives one anniversary entry button on the HUD, configured by anniversaryTheme. Once per second,
 * through Oscillator's secondEvent, UpdateUI refreshes the countdown label and shows or hides
 * rootNode from the theme's time window and the payload's IsOpen flag. While rootNode is shown, a
 * theme-specific effect prefab is instantiated under it. Point changes from AnniversaryManager
 * update a badge counter, which only the tournament theme has. When setStatus is false, nothing is
 * subscribed and UpdateUI does nothing, and OnEntranceClicked takes its alternate branches
 * (super-login popup, the over dialog or toast).
 */
using UnityEngine;
using UI;

public class AnniversaryHUD : MonoBehaviour
{
    /// <summary>
    /// Shown and hidden by UpdateUI, and used as the parent of the instantiated effect object.
    /// </summary>
    public GameObject rootNode;
    public UILabel remainTime;
    /// <summary>
    /// Only "anniversary_iap" and "anniversary_tournament" are recognised; any other value leaves
    /// ShouldShowHUD false, GetThemeName empty and the click handler without effect.
    /// </summary>
    public string anniversaryTheme;
    private const string VFX_PATH = "Prefab/Anniversary/";
    /// <summary>
    /// Name of the effect currently loaded, with empty meaning none; SetVFX compares against it so
    /// the prefab is not reloaded on every tick.
    /// </summary>
    private string _vfxName = string.Empty;
    private GameObject _vfxObj;
    /// <summary>
    /// When false, OnEnable subscribes to nothing and UpdateUI returns at once, so rootNode keeps
    /// whatever state the scene gave it.
    /// </summary>
    public bool setStatus = true;

    void Start()
    {
        // Called with 0 so the badge label reads "0" and its background is hidden until the
        // manager reports points.
        OnTournamentPointChanged(0);
    }

    void OnEnable()
    {
        OnTournamentPointChanged(0);

        if (setStatus)
        {
            // Removing before adding keeps exactly one subscription even if OnEnable runs several
            // times.
            Oscillator.Instance.secondEvent -= OnSecondEvent;
            Oscillator.Instance.secondEvent += OnSecondEvent;

            AnniversaryManager.Instance.OnPointChange -= OnTournamentPointChanged;
            AnniversaryManager.Instance.OnPointChange += OnTournamentPointChanged;
        }
    }

    void OnSecondEvent(int time)
    {
        // A destroyed Unity object converts to false, so a tick arriving after destruction skips
        // UpdateUI.
        if (gameObject)
        {
            UpdateUI();
        }
    }

    void OnTournamentPointChanged(int count)
    {
        if (anniversaryTheme == "anniversary_tournament" && gameObject != null)
        {
            // The badge path is looked up on each call; if the child or its UILabel is missing,
            // the change is ignored.
            Transform t = transform.FindChild("AnnvTournamentBtn/BadgeBkg/Counter");
            if (t)
            {
                UILabel label = t.GetComponent<UILabel>();
                if (label)
                {
                    label.text = count.ToString();
                    // The badge background (the label's parent) is visible only for a positive
                    // count, so zero hides it.
                    NGUITools.SetActive(label.transform.parent.gameObject, count > 0);
                }
            }
        }
    }

    void UpdateUI()
    {
        if (!setStatus)
            return;
        if (remainTime != null)
        {
            // Remaining seconds are EndTime minus server time, cast to int; for example EndTime
            // 5000 and server time 4400 give 600, which is formatted by Utils.FormatTime.
            remainTime.text = Utils.FormatTime((int)(AnniversaryIapPayload.Instance.EndTime - NetServerTime.inst.ServerTimestamp), true, false);
        }
        
        CheckShowTime();

        if (ShouldShowHUD())
        {
            NGUITools.SetActive(rootNode, true);
            SetVFX(GetThemeName());
        }
        else
        {
            // Deactivating only when active avoids a SetActive call on every tick while hidden.
            if (rootNode.activeInHierarchy)
            {
                NGUITools.SetActive(rootNode, false);
            }
            // Clearing the effect also resets _vfxName, so the next shown tick reloads the prefab.
            DeleteVFX();
        }
    }

    void CheckShowTime()
    {
        if (anniversaryTheme == "anniversary_tournament")
        {
            if (remainTime != null)
            {
                // The countdown's parent is shown only in [TournamentStartTime, EndTime), while
                // ShouldShowHUD uses TournamentShowTime as the start; if the show time is earlier,
                // the button appears before its timer does.
                NGUITools.SetActive(remainTime.transform.parent.gameObject, NetServerTime.inst.ServerTimestamp >= AnniversaryIapPayload.Instance.TournamentStartTime
                    && NetServerTime.inst.ServerTimestamp < AnniversaryIapPayload.Instance.EndTime);
            }
        }      
    }

    /// <summary>
    /// Each theme uses a half-open window [start, EndTime); at exactly EndTime the HUD is hidden.
    /// </summary>
    bool ShouldShowHUD()
    {
        bool isShow = false;
        switch (anniversaryTheme)
        {
            case "anniversary_iap":
                isShow = NetServerTime.inst.ServerTimestamp >= AnniversaryIapPayload.Instance.StartTime;
                isShow &= NetServerTime.inst.ServerTimestamp < AnniversaryIapPayload.Instance.EndTime;
                break;
            case "anniversary_tournament":
                isShow = NetServerTime.inst.ServerTimestamp >= AnniversaryIapPayload.Instance.TournamentShowTime;
				isShow &= NetServerTime.inst.ServerTimestamp < AnniversaryIapPayload.Instance.EndTime;
				break;
        }
        // IsOpen is required for every theme, so a closed payload hides the HUD even inside the
        // window.
        isShow &= AnniversaryIapPayload.Instance.IsOpen;
        return isShow;
    }

    /// <summary>
    /// The returned name is both the cache key in _vfxName and the prefab file name under VFX_PATH.
    /// </summary>
    string GetThemeName()
    {
        string themeName = string.Empty;
        switch (anniversaryTheme)
        {
            case "anniversary_iap":
                themeName = "icon_first_countdown";
                break;
            case "anniversary_tournament":
                themeName = "icon_first_year";
                break;
        }
        return themeName;
    }

    /// <summary>
    /// For example "icon_first_countdown" loads "Prefab/Anniversary/icon_first_countdown"; the same
    /// name on later ticks does nothing.
    /// </summary>
    void SetVFX(string vfxUsedName)
    {
        if (_vfxName != vfxUsedName)
        {
            DeleteVFX();
            _vfxName = vfxUsedName;
            // If loading fails, _vfxName is still set, so no retry happens until the name changes
            // or DeleteVFX clears it.
            _vfxObj = AssetManager.Instance.HandyLoad(VFX_PATH + _vfxName, typeof(GameObject)) as GameObject;
            if (_vfxObj != null)
            {
                // The loaded asset is only a template; the instance replaces it in _vfxObj, so
                // DeleteVFX destroys the copy.
                _vfxObj = GameObject.Instantiate(_vfxObj) as GameObject;
                _vfxObj.transform.parent = rootNode.transform;
                // Reset after parenting so the effect sits at rootNode's origin at unit local
                // scale.
                _vfxObj.transform.localPosition = Vector3.zero;
                _vfxObj.transform.localScale = Vector3.one;
            }
        }
    }

    void DeleteVFX()
    {
        _vfxName = string.Empty;
        if (_vfxObj != null)
        {
            Destroy(_vfxObj);
            _vfxObj = null;
        }
    }

    public void OnEntranceClicked()
    {
        // Nothing happens on click while the payload is not open, whatever the theme.
        if (!AnniversaryIapPayload.Instance.IsOpen)
        {
            return;
        }
        switch (anniversaryTheme)
        {
            case "anniversary_iap":
                if (setStatus)
                {
                    // The IAP dialog opens only after the server request reports success; on
                    // failure the click has no visible result.
                    AnniversaryIapPayload.Instance.RequestServerData((ret, data) =>
                        {
                            if (ret)
							{
								UIManager.inst.OpenDlg("Anniversary/AnniversaryIapMainDlg",
																	 (UIControler.UIParameter) null,
																	 true,
																	 true,
																	 true);
							}
                        });
                }
                else
                {
                    // Sorting by day lets CurrentDay index the list directly: CurrentDay 3 reads
                    // mainInfoList[2].
                    var mainInfoList = ConfigManager.inst.DB_SuperLoginMain.GetSuperLoginMainInfoListByGroup("super_log_in_1_year_celebration");
                    if (mainInfoList != null)
                        mainInfoList.Sort((a, b) => a.day.CompareTo(b.day));

                    // The range check keeps CurrentDay - 1 a valid index; outside it, or with no
                    // list, CheckGoldenMan runs with its default false.
                    if (mainInfoList != null && SuperLoginPayload.Instance.CurrentDay > 0 && SuperLoginPayload.Instance.CurrentDay <= mainInfoList.Count)
                    {
                        SuperLoginPayload.Instance.RequestServerData((ret, data) =>
                        {
                            if (ret)
                            {
                                // The popup appears only if the activity is showable and today's
                                // reward is not HAS_GOT; otherwise CheckGoldenMan runs with true.
                                if (SuperLoginPayload.Instance.CanActivityShow("super_log_in_1_year_celebration") &&
                                    mainInfoList[SuperLoginPayload.Instance.CurrentDay - 1].RewardState !=
                                    SuperLoginPayload.DailyRewardState.HAS_GOT)
                                {
                                    UIManager.inst.OpenPopup("SuperLogin/FirstAnniversaryPopup", null);
                                }
                                else
                                {
                                    CheckGoldenMan(true);
                                }
                            }
                        },true);
                    }
                    else
                    {
                        CheckGoldenMan();
                    }
                }
                break;
            case "anniversary_tournament":
                if (setStatus)
                {
                    UIManager.inst.OpenDlg("Anniversary/AnniversaryMainDlg",
                                          new AnniversaryMainDlg.Parameter() { catalogType = AnniversaryCatalog.CatalogType.TOURNAMENT },
                                          true,
                                          true,
                                          true);
                }
                else
                {
                    // AnniversaryManager's EndTime decides the over dialog, while the payload's
                    // show window decides the main dialog; outside both, the click does nothing.
                    if(AnniversaryManager.Instance.EndTime <= NetServerTime.inst.ServerTimestamp)
                    {
                        UIManager.inst.OpenDlg("Anniversary/AnniversaryOverDlg", null, true, true ,true);
                    }
                    else if (NetServerTime.inst.ServerTimestamp >= AnniversaryIapPayload.Instance.TournamentShowTime &&
                             NetServerTime.inst.ServerTimestamp < AnniversaryIapPayload.Instance.EndTime)
                    {
                        UIManager.inst.OpenDlg("Anniversary/AnniversaryMainDlg",
                        new AnniversaryMainDlg.Parameter() { catalogType = AnniversaryCatalog.CatalogType.TOURNAMENT },
                        true,
                        true,
                        true);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Checks three cases in order: IAP available opens the main dialog on the IAP tab; before
    /// StartTime, only when the flag is true, it refreshes super-login data and may show the popup;
    /// after EndTime it shows a closing toast. Otherwise nothing happens.
    /// </summary>
    private void CheckGoldenMan( bool firstAnniversaryStart = false)
    {
        if (AnniversaryIapPayload.Instance.ShouldShowAnnvIap)
        {
            UIManager.inst.OpenDlg("Anniversary/AnniversaryMainDlg", new AnniversaryMainDlg.Parameter() { catalogType = AnniversaryCatalog.CatalogType.IAP_PACKAGE }, true, true, true);
        }
        else if (NetServerTime.inst.ServerTimestamp < AnniversaryIapPayload.Instance.StartTime && firstAnniversaryStart)
        {
            SuperLoginPayload.Instance.RequestServerData((ret, data) =>
            {
                if (ret && SuperLoginPayload.Instance.CanActivityShow("super_log_in_1_year_celebration"))
                {
                    UIManager.inst.OpenPopup("SuperLogin/FirstAnniversaryPopup", null);
                }
            },true);
        }
        else if (NetServerTime.inst.ServerTimestamp >= AnniversaryIapPayload.Instance.EndTime)
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_1_year_tournament_close"), null, 4f, true);
        }
    }
}
