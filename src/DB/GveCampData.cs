using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// A fallen knight (GvE) camp as the camp info request gives it: how long it stands, how many
	/// knights it holds, its bosses (config id and slot), and the job that refreshes killed ones.
	/// </summary>
	public class GveCampData
	{
		public static class Params
		{
			public const string START_TIME = "start_time";
			public const string END_TIME = "end_time";
			public const string KNIGHT_AMOUNT = "knight_amount";
			public const string JOB_ID = "job_id";
			public const string BOSS_LIST = "boss_list";
			public const string BOSS_ID = "boss_id";
			public const string INDEX = "index";
		}

		public class BossInfo
		{
			public int bossId;
			public int index;
		}

		public long startTime;

		public long endTime;

		public int knightAmount;

		public long jobId;

		public List<BossInfo> bossList = new List<BossInfo>();

		public bool Decode(object orgData)
		{
			Hashtable data;
			if (!DatabaseTools.CheckAndParseOrgData(orgData, out data))
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.START_TIME, ref startTime);
			ret |= DatabaseTools.UpdateData(data, Params.END_TIME, ref endTime);
			ret |= DatabaseTools.UpdateData(data, Params.KNIGHT_AMOUNT, ref knightAmount);
			ret |= DatabaseTools.UpdateData(data, Params.JOB_ID, ref jobId);
			ArrayList bosses = data[Params.BOSS_LIST] as ArrayList;
			if (bosses != null)
			{
				bossList.Clear();
				for (int i = 0; i < bosses.Count; i++)
				{
					Hashtable row = bosses[i] as Hashtable;
					if (row == null)
						continue;
					BossInfo boss = new BossInfo();
					DatabaseTools.UpdateData(row, Params.BOSS_ID, ref boss.bossId);
					DatabaseTools.UpdateData(row, Params.INDEX, ref boss.index);
					bossList.Add(boss);
				}
				ret = true;
			}
			return ret;
		}
	}
}
