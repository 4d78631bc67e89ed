/*
 * Shows one buff row: name, description, icon, progress bar, remaining time and any cooldown.
 * After SetBoostItem, the row refreshes once a second through Oscillator.secondEvent. A click
 * opens the item boost list for item-based buffs with no cooldown left, or the alliance temple
 * skill dialog for other buffs. Nothing happens when the buff data refuses clicks. Clear drops the
 * data, unsubscribes and releases the icon.
 */
using DB;
using UnityEngine;
using UI;

public class BoostMenuItem : MonoBehaviour {

    public UISprite icon;
    public UILabel boostName;
    public UIProgressBar progressBar;
    public UILabel remainTime;
    public BoostContainerData parent;
    public BoostContainer ower;
    private UIButton button;
    public GameObject line;

    public UITexture itemIcon;
    public UILabel boostDesc;
    public GameObject arrow;
    public GameObject rootCdTime;
    public UILabel labelCdTime;

    private BuffUIData _data;

    void Awake()
    {
        // Adds a button when the prefab has none, so every row can be clicked.
        button = NGUITools.AddMissingComponent<UIButton>(gameObject);
        EventDelegate.Add(button.onClick, OnClickHandler);
    }

    void OnClickHandler()
    {
        if(!_data.ListenerClick())
        {
            return;
        }

        if (_data is BuffFromItemData)
        {
            // Only peace-shield buffs report a cooldown; while it is above zero, the click does
            // nothing.
            if(_data.GetLeftCdTime() <= 0)
            {
				BoostsItemsDlg.BoostListDialogParameter param = new BoostsItemsDlg.BoostListDialogParameter();
				param.data = _data;

                UIManager.inst.OpenDlg("Boost/Boosts_Items", param, true);
            }
        }
        else
        {
            UIManager.inst.OpenDlg("Alliance/AllianceTempleSkillDlg", null, true, true, true);
        }
        
    }

    public void SetLineVisiable(bool canSee)
    {
        line.gameObject.SetActive(canSee);
    }

    public void SetBoostItem(BuffUIData data, BoostContainerData parent)
    {

        _data = data;
        // The arrow marks rows that react to a click.
        arrow.SetActive(_data.ListenerClick());
        this.parent = parent;
        UpateUI();
    }

    void AddEventHandler()
    {
      
    }
    

    void RefreshCdTime()
    {
        int leftCdTime = _data.GetLeftCdTime();

        // The cooldown is shown only while the buff itself is not running.
        if(leftCdTime > 0 && !_data.IsRunning())
        {
            rootCdTime.SetActive(true);
            labelCdTime.text = Utils.XLAT("id_cooldown") + " " + Utils.FormatTime(leftCdTime, false, false);
        }
        else
        {
            rootCdTime.SetActive(false);
        }
       
    }

    void RefreshEveryFrame()
    {
        float value = _data.GetProgressValue();

        // A progress value of zero or below hides the bar.
        if (value <= 0)
        {
            progressBar.gameObject.SetActive(false);
        }
        else
        {
            progressBar.gameObject.SetActive(true);
            progressBar.value = value;
        }

        remainTime.text = Utils.FormatTime(_data.RemainTime(), true, false);
    }


    public void Clear()
    {
        _data = null;
        parent = null;
        ower = null;

        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= OnProcess;

        BuilderFactory.Instance.Release(itemIcon);

    }

    void OnProcess(int time)
    {
        // Ticks that arrive after Clear, or before SetBoostItem, find null fields and do nothing.
        if (parent == null || _data == null)
            return;
        
        RefreshCdTime();

        if (!_data.IsRunning())
        {
            progressBar.gameObject.SetActive(false);
            return;
        }
        RefreshEveryFrame();
    }

    void UpateUI()
    {
        boostName.text = _data.Name;
        boostDesc.text = _data.Desc;
        BuilderFactory.Instance.HandyBuild(itemIcon, _data.IconPath, null);
        RefreshEveryFrame();

        RefreshCdTime();

        // Removing before adding keeps exactly one subscription when SetBoostItem is called again
        // on the same row.
        Oscillator.Instance.secondEvent -= OnProcess;
        Oscillator.Instance.secondEvent += OnProcess;
    }
}
