/*
 * Formats one store history record into a single label line. It uses the elapsed time since the
 * record, the member's name, the localized item name and the amount.
 */
using System.Collections;
using DB;
using I2.Loc;
using UnityEngine;

public class AllianceStoreHistoryRenderer : MonoBehaviour
{
	public UILabel m_History;

	public void SetData(AllianceStoreType type, Hashtable itemData)
	{
		string i18nStrKey = type == AllianceStoreType.Fund ? Utils.XLAT("alliance_store_fund_history_description") : Utils.XLAT("alliance_store_honor_history_description");
		// Starts at the current server time, so if UpdateData leaves it unchanged the elapsed time
		// is 0.
		long ctime = NetServerTime.inst.ServerTimestamp;
		DatabaseTools.UpdateData(itemData, "ctime", ref ctime);
		long offlineTime = NetServerTime.inst.ServerTimestamp - ctime;
		int itemId = 0;
		DatabaseTools.UpdateData(itemData, "item_id", ref itemId);
		ItemStaticInfo itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
		string name = string.Empty;
		DatabaseTools.UpdateData(itemData, "name", ref name);
		int amount = 0;
		DatabaseTools.UpdateData(itemData, "amount", ref amount);
		// The localized format string takes the elapsed time, name, item name and amount as {0} to
		// {3}.
		m_History.text = string.Format(i18nStrKey, Utils.FormatOfflineTime(offlineTime), name, itemStaticInfo.LocName, amount);
	}
}
