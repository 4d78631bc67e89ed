/*
 * Alliance rank header row that takes alliance data, a title, an expand state and a change
 * callback.
 */
using System;

public interface IAllianceRankHeader : IOnlineUpdateable
{
	void SetData(DB.AllianceData allianceData, int title, bool expand, Action onChanged);

	void SetNominate(bool nominate);
}
