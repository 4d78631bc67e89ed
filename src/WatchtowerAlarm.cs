/*
 * Drives the warning for one watched march or rally: UpdateEntity activates the object, stores the
 * entity, sets the countdown label's visibility and tints the warning sprite with the entity's
 * color. While the component is enabled it listens to the oscillator's per-second event, and each
 * tick refreshes the remaining time from the march or rally database record and re-applies a
 * screen flash on the 2D UI camera and a colored smoke effect on the watch tower. Smoke effects
 * are created lazily, one per color, and reused; only one is current at a time.
 */
using WatchtowerType = WatchType;
using UI;
using UnityEngine;

public class WatchtowerAlarm : MonoBehaviour
{
    public UISprite m_WarningSprite;
    public UILabel m_LeftTimeLabel;

    private bool m_Start;
    private WatchEntity m_Entity;

    IVfx currentScreenVfx;
    IVfx currentBuildingVfx;
    IVfx redSmokeVfx;
    IVfx greenSmokeVfx;
    IVfx blueSmokeVfx;
    /// <summary>
    /// Created on first read and cached, so each color has at most one smoke effect; the green and
    /// blue properties follow the same pattern.
    /// </summary>
    public IVfx RedSmokeVfx
    {
        get
        {
            if (redSmokeVfx == null)
            {
                redSmokeVfx = VfxManager.Instance.Create("Prefab/VFX/fx_red_smoke");
            }
            return redSmokeVfx;
        }
    }

    public IVfx GreenSmokeVfx
    {
        get
        {
            if (greenSmokeVfx == null)
            {
                greenSmokeVfx = VfxManager.Instance.Create("Prefab/VFX/fx_green_smoke");
            }
            return greenSmokeVfx;
        }
    }

    public IVfx BlueSmokeVfx
    {
        get
        {
            if (blueSmokeVfx == null)
            {
                blueSmokeVfx = VfxManager.Instance.Create("Prefab/VFX/fx_blue_smoke");
            }
            return blueSmokeVfx;
        }
    }

    public void UpdateEntity(WatchEntity entity)
    {
        gameObject.SetActive(true);
        this.m_Entity = entity;
        UpdateTimer(entity);
        ChangeColor(entity);
    }
    /// <summary>
    /// The first call creates the flash and plays it tinted with the entity's color. Later calls
    /// replay it while it is alive; when WatchtowerUtilities.IgnorMap marks the entity true the
    /// flash object is deactivated instead.
    /// </summary>
    public void AddScreenVfx(WatchEntity entity)
    {
        if (currentScreenVfx == null)
        {
            currentScreenVfx = VfxManager.Instance.Create("Prefab/VFX/flash_red");
            currentScreenVfx.Play(UIManager.inst.ui2DCamera.transform);
            currentScreenVfx.gameObject.GetComponentInChildren<UISprite>().color = ConfigColor(entity);
        }
        if (IsCurrentScreenVfxAlive)
        {
            currentScreenVfx.Play(UIManager.inst.ui2DCamera.transform);
            currentScreenVfx.gameObject.GetComponentInChildren<UISprite>().color = ConfigColor(entity);
        }
        if (!WatchtowerUtilities.IgnorMap[entity])
        {
           
            if (IsCurrentScreenVfxAlive)
            {
                currentScreenVfx.Play(UIManager.inst.ui2DCamera.transform);
                currentScreenVfx.gameObject.GetComponentInChildren<UISprite>().color = ConfigColor(entity);
            }
        }
        else
        {
            if (IsCurrentScreenVfxAlive)
            {
                currentScreenVfx.gameObject.SetActive(false);
            }
        }

    }


    public void AddBuildingVfx(WatchEntity entity)
    {
        IVfx _toBeStart = null;
        // Only exact Color.red, Color.blue or Color.green select a smoke; any other color leaves
        // _toBeStart null, which stops the current smoke and plays nothing.
        Color color = ConfigColor(entity);
        if (color == Color.red)
        {
            _toBeStart = RedSmokeVfx;
        }
        else if (color == Color.blue)
        {
            _toBeStart = BlueSmokeVfx;
        }
        else if (color == Color.green)
        {
            _toBeStart = GreenSmokeVfx;
        }

        // Switching colors deactivates the old smoke before swapping, so at most one is visible.
        if (currentBuildingVfx != _toBeStart)
        {
            StopBuildingVfx();
            currentBuildingVfx = _toBeStart;
        }
        // Plays only when the chosen effect is alive, the citadel has a watch tower object and the
        // effect is not already playing, so per-second calls do not restart it.
        if (IsCurrentBuildingVfxAlive&&CitadelSystem.inst.WatchTower!=null&&!currentBuildingVfx.IsPlaying)
        {
            currentBuildingVfx.Play(CitadelSystem.inst.WatchTower.transform);
        }
    }


    bool IsCurrentScreenVfxAlive
    {
        get 
        {
            VfxBase _curVfx = currentScreenVfx as VfxBase;
            // False when the effect is not a VfxBase or that object evaluates false, so a null
            // effect counts as not alive.
            return _curVfx && _curVfx.IsAlive;
        }
    }

    bool IsCurrentBuildingVfxAlive
    {
        get
        {
            VfxBase _curVfx = currentBuildingVfx as VfxBase;
            return _curVfx && _curVfx.IsAlive;
        }
    }
    

    public void StopBuildingVfx()
    {
        if (IsCurrentBuildingVfxAlive)
        {
            
            currentBuildingVfx.gameObject.SetActive(false);
        }
    }

    public void StopVfx()
    {
        if(IsCurrentScreenVfxAlive)
        {
            currentScreenVfx.gameObject.SetActive(false);
        }
    }

    void UpdateTimer(WatchEntity entity)
    {
        if (m_LeftTimeLabel != null)
        {
            int level = WatchtowerUtilities.GetWatchtowerLevel();
            // The countdown label is shown only at watchtower level 3 or higher.
            if(level >= 3)
            {
                m_LeftTimeLabel.gameObject.SetActive(true);
            }
            else
            {
                m_LeftTimeLabel.gameObject.SetActive(false);
            }
        }
    }

    void ChangeColor(WatchEntity entity)
    {
        m_WarningSprite.color = entity.GetColor();
    }
    
    UnityEngine.Color ConfigColor(WatchEntity entity)
    {
       return entity.GetColor();
    }

    void OnEnable()
    {
        // Subscribes on every enable, matched by the removal in OnDisable; m_Start gates an
        // immediate refresh with the current server time.
        Oscillator.Instance.secondEvent += OnSecondHandler;
        if (m_Start)
        {
            OnSecondHandler(NetServerTime.inst.ServerTimestamp);
        }
    }

    void OnDisable()
    {
        // Only unsubscribes while the oscillator is available.
        if (Oscillator.IsAvailable)
        {
			Oscillator.Instance.secondEvent -= OnSecondHandler;
		}
    }

    void OnSecondHandler(int timeStamp)
    {
        // An id of zero or below skips the whole tick, timer and effects alike.
        if (m_Entity.m_Id <= 0)
            return;
        
        UpdateTimer(m_Entity);

        // March entities read DB_March; every other type reads DB_Rally and counts down to the
        // rally's wait end time.
        if (m_Entity.m_Type == WatchtowerType.March)
        {
            var marchData = DB.DBManager.inst.DB_March.Get(m_Entity.m_Id);
            int level = WatchtowerUtilities.GetWatchtowerLevel();

            if (marchData != null && level >= 0)
            {
                int endTime = marchData.endTime;
                // Remaining seconds are clamped at zero: endTime 1000 at timestamp 940 shows
                // FormatTime(60), at 1010 FormatTime(0). A missing record clears the label.
                int remaingTime = endTime - timeStamp;
                m_LeftTimeLabel.text = Utils.FormatTime(remaingTime > 0 ? remaingTime : 0);
            }
            else
            {
                m_LeftTimeLabel.text = string.Empty;
            }
        }
        else
        {
            var rallyData = DB.DBManager.inst.DB_Rally.Get(m_Entity.m_Id);
            int level = WatchtowerUtilities.GetWatchtowerLevel();

            if (rallyData != null && level >= 0)
            {
                int endTime = rallyData.waitTimeDuration.endTime;
                int remaingTime = endTime - timeStamp;
                m_LeftTimeLabel.text = Utils.FormatTime(remaingTime > 0 ? remaingTime : 0);
            }
            else
            {
                m_LeftTimeLabel.text = string.Empty;
            }
        }
        // Effects are refreshed every tick, so a smoke that stopped playing is started again.
        AddScreenVfx(m_Entity);
        AddBuildingVfx(m_Entity);
    }

}
