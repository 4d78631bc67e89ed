/*
 * Fills one war log row. The icon depends on whether the ally started the war, the background and
 * text colors depend on whether the ally won, the two result labels always show opposite outcomes,
 * and the time label shows how long ago the war ended. Reset fills the serialized fields from
 * named children in the editor.
 */
using System;
using UnityEngine;
using UI;

public class AllianceWarLogSlot : MonoBehaviour {

    [Serializable]
    public class Panel
    {
        public Color winColor;
        public Color loseColor;
        public Color winTextColor;
        public Color loseTextColor;
        public UISprite icon;
        public UISprite background;
        public UILabel allyResult;
        public UILabel allyName;
        public UILabel enemyResult;
        public UILabel enemyName;
        public UILabel time;
    }

    [SerializeField]
    Panel panel;

    public void Setup(AllianceWarManager.LogData log)
    {
        // A null log returns early, so a reused slot keeps showing its previous log.
        if (log == null)
        {
            return;
        }

        if (log.isStarter)
        {
            panel.icon.spriteName = "icon_attack";
        }
        else
        {
            panel.icon.spriteName = "alliance_level_icon";
        }

        // Both branches overwrite this value, so white is never applied.
        Color c = Color.white;
        if (log.isAllyWin)
        {
            panel.background.color = panel.winColor;
            c = panel.winTextColor;
        }
        else
        {
            panel.background.color = panel.loseColor;
            c = panel.loseTextColor;
        }

        // A chained assignment gives all five labels the same text color.
        panel.allyResult.color = 
            panel.allyName.color = 
                panel.enemyResult.color = 
                panel.enemyName.color =
                panel.time.color = c;

        panel.allyResult.text = log.isAllyWin ? I2.Loc.ScriptLocalization.Get("alliance_battles_uppercase_victory", true) : I2.Loc.ScriptLocalization.Get("alliance_battles_uppercase_defeat", true);
        // A tag is placed in brackets before the name; for example, tag ABC and name Wolves give
        // [ABC]Wolves. An empty tag shows the name alone.
        if (log.ally.allianceTag != string.Empty && log.ally.allianceTag != string.Empty)
        {
            panel.allyName.text = string.Format("[{0}]{1}", log.ally.allianceTag, log.ally.name);
        }
        else
        {
            panel.allyName.text = log.ally.name;
        }

        panel.enemyResult.text = log.isAllyWin ? I2.Loc.ScriptLocalization.Get("alliance_battles_uppercase_defeat", true) : I2.Loc.ScriptLocalization.Get("alliance_battles_uppercase_victory", true);
        if (log.enemy.allianceTag != string.Empty && log.enemy.allianceTag != string.Empty)
        {
            panel.enemyName.text = string.Format("[{0}]{1}", log.enemy.allianceTag, log.enemy.name);
        }
        else
        {
            panel.enemyName.text = log.enemy.name;
        }

        // The elapsed time in seconds is the current server timestamp minus the log's end time.
        panel.time.text = FormatTime(NetServerTime.inst.ServerTimestamp - log.endTime);
    }

    /// <summary>
    /// Picks a unit band by size and drops the smaller remainder. For example, 125 gives 2min 5sec,
    /// 3725 gives 1h 2min (the seconds are dropped), and 90000 gives 1d 1h. Negative values fall
    /// into the seconds band.
    /// </summary>
    string FormatTime(int time)
    {
        if (time < 60)
        {
            return string.Format("{0}sec {1}", time, I2.Loc.ScriptLocalization.Get("id_ago", true));
        }
        else if (time < 3600)
        {
            return string.Format("{0}min {1}sec {2}", time / 60, time % 60, I2.Loc.ScriptLocalization.Get("id_ago", true));
        }
        else if (time < 86400)
        {

            return string.Format("{0}h {1}min {2}", time / 3600, time % 3600 / 60, I2.Loc.ScriptLocalization.Get("id_ago", true));
        }
        else
        {
            return string.Format("{0}d {1}h {2}", time / 86400, time % 86400 / 3600, I2.Loc.ScriptLocalization.Get("id_ago", true));
        }
    }

    public void Reset()
    {
        GameObject go;

        go = transform.Find("Icon").gameObject;
        panel.icon = go.gameObject.GetComponent<UISprite>();
        go = transform.Find("BackgroundColor").gameObject;
        panel.background = go.gameObject.GetComponent<UISprite>();

        go = transform.Find("AllyResult").gameObject;
        panel.allyResult = go.gameObject.GetComponent<UILabel>();
        go = transform.Find("AllyName").gameObject;
        panel.allyName = go.gameObject.GetComponent<UILabel>();

        go = transform.Find("EnemyResult").gameObject;
        panel.enemyResult = go.gameObject.GetComponent<UILabel>();
        go = transform.Find("EnemyName").gameObject;
        panel.enemyName = go.gameObject.GetComponent<UILabel>();

        go = transform.Find("Time").gameObject;
        panel.time = go.gameObject.GetComponent<UILabel>();
    }
}
