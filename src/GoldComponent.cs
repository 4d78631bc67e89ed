/*
 * Keeps a label showing the host player's gold. OnEnable writes the current value and subscribes
 * to user updates. Each update for the local uid rewrites the label with thousands formatting.
 * Clicking opens the in-app store.
 */
using UnityEngine;
using I2.Loc;
using DB;

public class GoldComponent : MonoBehaviour
{
    public UILabel current;
    private void OnEnable()
    {
        current.text = Utils.FormatThousands(PlayerData.inst.hostPlayer.Currency.ToString());
        // The handler is added on every enable and removed again on disable.
        DBManager.inst.DB_User.onDataUpdate += OnPlayerStatChanged;
    }

    private void OnDisable()
    {
        DBManager.inst.DB_User.onDataUpdate -= OnPlayerStatChanged;
    }

    private void OnPlayerStatChanged(long uid)
    {
        try
        {
            // Updates for other users are ignored.
            if (uid == PlayerData.inst.uid)
            {
                UserData playerData = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
                current.text = Utils.FormatThousands(playerData.currency.gold.ToString());
            }
        }
        catch { }

    }

    public void OnClick()
    {
        Utils.ShowIAPStore(null);
    }
}
