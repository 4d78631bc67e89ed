/*
 * Holds shared casino and jackpot logic as a lazily created singleton used by the roulette, card
 * and jackpot screens. It decides whether today's free spin is available from the server's
 * "casino_play" stat and a local used-once flag. It routes the first casino visit to either the
 * wheel or a pending card chest. It rate-limits sharing a card view to chat, and sends jackpot
 * gambles, passing the win type and jackpot id to the caller before storing the server response in
 * JackpotPayload.
 */
using DB;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class CasinoFunHelper
{
    #region Constant
    /// <summary>
    /// String values sent as gamble_type to "jackpot:gamble".
    /// </summary>
    public struct BetType
    {
        public const string GOLD = "gold";
        public const string OTHER = "other";
    }
    /// <summary>
    /// Values of the "type" field in a jackpot gamble response; 0 is also what a response without
    /// that field yields.
    /// </summary>
    public struct WinType
    {
        public const int NO_WIN = 0;
        public const int X1_WIN = 1;
        public const int X5_WIN = 2;
        public const int JACKPOT_WIN = 3;
    }
    /// <summary>
    /// Per-user PlayerPrefs key that stores the server timestamp of the last successful share.
    /// </summary>
    private const string CASINO_SHARE_TIME = "casino_share_time";
    #endregion

    #region Singleton
    private static CasinoFunHelper _inst = null;
    public static CasinoFunHelper Instance
    {
        get
        {
            if (_inst == null)
                _inst = new CasinoFunHelper();
            return _inst;
        }
    }
    #endregion

    #region Public

    /// <summary>
    /// Time left until the next free spin (end of the current server day).
    /// </summary>
    public string FreeSpinLeftTime
    {
        get
        {
            return Utils.FormatTime(NetServerTime.inst.TodayLeftTimeUTC());
        }
    }

    public bool isFreeOnceTime = false;
    public bool isFreeSpinRoulette()
    {
        // A missing stat means the player has never played, so the spin is free.
        StatsData sd = DBManager.inst.DB_Stats.Get("casino_play");
        if (sd != null)
        {
            bool isSameDay = NetServerTime.inst.IsToday(sd.mtime);
            // The stat is from an earlier day, but CheckPropsCount has already spent the free spin
            // this session, so the next spin is charged.
            if (!isSameDay && isFreeOnceTime)
                return false;
            return !isSameDay;
        }
        return true;
    }

    public void ShowFirstCasinoScene()
    {
        MessageHub.inst.GetPortByAction("casino:getChest").SendRequest(null,
        (bool ret, object data) =>
        {
            if (ret)
            {
                Hashtable argData = data as Hashtable;
                ArrayList openCards = new ArrayList();
                int chestId = -1;
                int canShuffle = -1;
                if (null != argData && null != argData["chest_id"])
                {
                    DatabaseTools.UpdateData(argData, "chest_id", ref chestId);
                    DatabaseTools.UpdateData(argData, "shuffle", ref canShuffle);
                    DatabaseTools.CheckAndParseOrgData(argData["opened"], out openCards);
                    // chest_id -1 means no chest is pending, so the wheel opens. Otherwise the
                    // card dialog resumes that chest with its already opened cells. A failed
                    // request or a missing chest_id opens nothing.
                    if (-1 == chestId)
                        UIManager.inst.OpenDlg("Casino/CasinoDlg", null, true, true, true);
                    else
                        UIManager.inst.OpenDlg("Casino/CasinoPickCardDlg", new CasinoPickCardDlg.Parameter() { hitChestId = chestId, openedCells = openCards, canShuffle = canShuffle == 1 ? false : true }, true, true, true);
                }
            }
        });
    }

    public void ShareCasinoCardDetails(bool isKingdomChannel = false)
    {
        // Check whether we are now under 5 mins cooldown.
        int lastPressed = PlayerPrefsEx.GetIntByUid(CASINO_SHARE_TIME);
        // The cooldown is 300 seconds. If the last share was at 1000 and the server time is now
        // 1200, the gap of 200 shows the toast and sends nothing.
        if (NetServerTime.inst.ServerTimestamp - lastPressed < 5 * 60)
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_share_cooldown_notice"));
            return;
        }

        MessageHub.inst.GetPortByAction("casino:share").SendRequest(null,
        (bool ret, object data) =>
        {
            if (ret)
            {
                Hashtable argData = data as Hashtable;
                long casinoId = -1;
                if (argData != null && argData["ret"] != null)
                {
                    DatabaseTools.UpdateData(argData, "ret", ref casinoId);
                    // The cooldown starts only when the server returned an id and the chat message
                    // was sent.
                    if (casinoId != -1 && ChatMessageManager.SendCasinoCardView(NetServerTime.inst.ServerTimestamp, PlayerData.inst.uid, casinoId, isKingdomChannel))
                    {
                        // remember the shared time.
                        PlayerPrefsEx.SetIntByUid(CASINO_SHARE_TIME, NetServerTime.inst.ServerTimestamp);
                    }
                }
            }
        });
    }

    public void PlayParticles(GameObject obj)
    {
        if (obj == null) return;
        // The object is activated first because particle systems on inactive objects do not play.
        obj.SetActive(true);

        ParticleSystem[] particles = obj.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Play();
        }
    }

    public void StopParticles(GameObject obj)
    {
        if (obj == null) return;
        ParticleSystem[] particles = obj.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Stop();
        }
        obj.SetActive(false);
    }

    public void ShowJackpotScene()
    {
        //notify server to refresh jackpot data
        JackpotPayload.Instance.RequestServerData((bool ret, object data) =>
            {
                // The dialog opens once the request completes, whether or not it succeeded.
                UIManager.inst.OpenDlg("Jackpot/JackpotDlg", null, true, true, true);
            });
    }
    #endregion

    #region Jackpot
    /// <summary>
    /// Get the jackpot data.
    /// if the config holds fewer entries than slots, fake data is returned instead
    /// </summary>
    public List<KeyValuePair<int, List<int>>> JackpotFakeSavedData
    {
        get
        {
            // Real data is used only when there is at least one entry per slot; otherwise the fake
            // set fills the slots.
            if (ConfigManager.inst.DB_CasinoJackpot.JackpotData.Count < ConfigManager.inst.DB_CasinoJackpot.JackpotSlotCount)
            {
                return ConfigManager.inst.DB_CasinoJackpot.GetJackpotFakeData();
            }
            else
            {
                return ConfigManager.inst.DB_CasinoJackpot.JackpotData;
            }
        }
    }

    public void GambleJackpot(string betType, System.Action<int, int> callback)
    {
        Hashtable param = new Hashtable();
        param.Add("uid", PlayerData.inst.uid);
        param.Add("gamble_type", betType);
        MessageHub.inst.GetPortByAction("jackpot:gamble").SendRequest(param,
        (bool arg1, object arg2) =>
        {
            if (arg1)
            {
                int type = 0;
                int jackpotId = 0;
                Hashtable response = arg2 as Hashtable;
                if (response != null)
                {
                    DatabaseTools.UpdateData(response, "type", ref type);
                    DatabaseTools.UpdateData(response, "id", ref jackpotId);
                }

                // A jackpot win must carry an id; id 0 with a jackpot type is reported to the
                // callback as -1.
                if (type == WinType.JACKPOT_WIN && jackpotId == 0)
                {
                    // a jackpot win without an id is taken as an exception case
                    jackpotId = -1;
                }
                // The callback runs before Decode stores the response in JackpotPayload. Failed
                // requests reach neither.
                if (callback != null)
                {
                    callback(type, jackpotId);
                }
                JackpotPayload.Instance.Decode(response);
            }
        }, true);
    }
    #endregion
}
