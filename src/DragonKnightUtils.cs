/*
 * Shared helpers for the dragon knight feature: prefab path roots, arena battle history kept as
 * JSON files in a per-user folder under persistent data, the skill equip slot count, the knight
 * level, the dungeon entry request, and playing an NPC skill on a player. SaveArenaHistory writes
 * one file per battle and prunes down to the newest five. GetDKArenaHistory reads those files
 * back, newest first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using System.IO;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public static class DragonKnightUtils
{
    public const string VFX_PATH = "Prefab/DragonKnight/Objects/VFX/";
    public const string SFX_PATH = "Prefab/DragonKnight/Objects/SFX/";
    public const string BGM_PATH = "Prefab/DragonKnight/Objects/BGM/";
    public const string SKILL_PATH = "Prefab/DragonKnight/Objects/Skills/";
    public const string NPC_PATH = "Prefab/DragonKnight/Objects/NPC/";
    public const string ROOM_PATH = "Prefab/DragonKnight/Objects/Room/";
    public const string SYSTEM_PATH = "Prefab/DragonKnight/Objects/System/";
    public const string NPC_SKILL_PATH = "Prefab/DragonKnight/Objects/NPCSKills/";
    public const string UNDER_ATTACK_PATH = "Prefab/DragonKnight/Objects/UnderAttack/";

    public static string ArenaHistoryRootPath
    {
        get
        {
            return System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "DKArenaHistory");
        }
    }

    public static string ArenaHistoryUserPath
    {
        get
        {
            return System.IO.Path.Combine(ArenaHistoryRootPath, PlayerData.inst.uid.ToString());
        }
    }

    public static void SaveArenaHistory(DragonKnightPVPResultPopup.Parameter parameter)
    {
        if (!System.IO.Directory.Exists(ArenaHistoryRootPath))
        {
            System.IO.Directory.CreateDirectory(ArenaHistoryRootPath);
        }

        if (!System.IO.Directory.Exists(ArenaHistoryUserPath))
        {
            System.IO.Directory.CreateDirectory(ArenaHistoryUserPath);
        }

        foreach (InventoryItemData equip in parameter.sourceEquipments)
        {
            // Gems are loaded into every piece of equipment on both sides before serializing, so
            // the saved JSON carries them.
            equip.inlaidGems.LoadAllGems();
        }

        foreach (InventoryItemData equip in parameter.targetEquipments)
        {
            equip.inlaidGems.LoadAllGems();
        }

        string jsonText = JsonWriter.Serialize(parameter);
        // The file is named by the server timestamp with no extension, so two saves in the same
        // second overwrite one file.
        string filePath = System.IO.Path.Combine(ArenaHistoryUserPath, NetServerTime.inst.ServerTimestamp.ToString());
        System.IO.File.WriteAllText(filePath, jsonText);

        // Sorting the names as strings puts timestamps of equal length in time order, so walking
        // from the end visits the newest first.
        List<string> list = new List<string>(System.IO.Directory.GetFiles(ArenaHistoryUserPath));
        list.Sort();

        int count = 0;
        for (int i = list.Count - 1; i >= 0; i--)
        {
            long time = 0;
            string name = System.IO.Path.GetFileNameWithoutExtension(list[i]);
            // Only numeric names are counted. Once five have been kept, every later file in the
            // walk is deleted, numeric or not; with seven timestamp files, the two oldest are
            // removed.
            if (System.Int64.TryParse(name, out time))
            {
                count++;
            }

            if (count > 5)
            {
                System.IO.File.Delete(list[i]);
            }
        }
    }

    public static int GetActiveSkillSlotCount()
    {
        GameConfigInfo gameConfigData = ConfigManager.inst.DB_GameConfig.GetData("prop_dragon_knight_skill_equip_base_value");

        // The base equip count from game config is adjusted by the knight's benefits through the
        // equip calc; the result is 0 without knight data.
        if (PlayerData.inst.dragonKnightData != null)
        {
            int count = (int)AttributeCalcHelper.Instance.GetFinalData(gameConfigData.ValueInt, "calc_dragon_knight_skill_equip", PlayerData.inst.dragonKnightData.Benefits);
            return count;
        }

        return 0;
    }

    public static void ShowDungeonScene()
    {
        RequestManager.inst.SendRequest("DragonKnight:getDungeonInfo", null, (ret, data) =>
        {
            if (ret)
            {
                // When the reply isn't a Hashtable, the popup opens with an empty rank list and -1
                // for rank and end time. A failed request opens nothing.
                Hashtable hashtable = data as Hashtable;
                ArrayList nodeList = new ArrayList();
                long myRank = -1;
                int endTime = -1;

                if (hashtable != null)
                {
                    nodeList = hashtable["rank"] as ArrayList;
                    DatabaseTools.UpdateData(hashtable, "my_rank", ref myRank);
                    DatabaseTools.UpdateData(hashtable, "rank_end_time", ref endTime);
                }

                DragonKnightDungeonEntryPopup.Parameter param = new DragonKnightDungeonEntryPopup.Parameter
                {
                    dungeonRankList = nodeList,
                    myRank = myRank,
                    rankEndTime = endTime
                };

                UIManager.inst.OpenPopup("DragonKnight/DragonKnightDungeonEntryPopup", param);
            }
        }, true);
    }

    public static List<DragonKnightPVPResultPopup.Parameter> GetDKArenaHistory()
    {
        List<DragonKnightPVPResultPopup.Parameter> histories = new List<DragonKnightPVPResultPopup.Parameter>();
        if (System.IO.Directory.Exists(ArenaHistoryUserPath))
        {
            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(ArenaHistoryUserPath);
            foreach (System.IO.FileInfo file in directory.GetFiles())
            {
                int time = 0;
                // Only names that parse as Int32 are read, and the parsed number becomes the
                // entry's time.
                if (System.Int32.TryParse(file.Name, out time))
                {
                    string jsonText = System.IO.File.ReadAllText(file.FullName);
                    DragonKnightPVPResultPopup.Parameter history = JsonReader.Deserialize<DragonKnightPVPResultPopup.Parameter>(jsonText);
                    if (history != null)
                    {
                        history.time = time;
                        histories.Add(history);
                    }
                }
            }
        }

        // An ascending sort followed by a reverse gives newest first. A missing folder gives an
        // empty list.
        histories.Sort((x, y) => x.time.CompareTo(y.time));
        histories.Reverse();
        return histories;
    }

    public static int GetLevel()
    {
        if (PlayerData.inst.dragonKnightData != null)
        {
            return PlayerData.inst.dragonKnightData.Level;
        }

        return 0;
    }

	public static void UpdateAndPlay(string fileName, RoundPlayer player)
	{
		// A missing player or receiver makes this a no-op.
		if(player == null || player.Receiver == null)
		{
			return;
		}

		string path = NPC_SKILL_PATH+fileName;
		// The skill's text asset sits under NPC_SKILL_PATH. Each parsed event goes to the receiver
		// before the animation named by Take cross-fades in, and nothing plays when parsing
		// returns null.
		TextAsset asset = AssetManager.Instance.HandyLoad(path, null) as TextAsset;
		GuardSkill skill = GuardSkillParser.Parse(player.Receiver.gameObject, asset);
		if(skill != null)
		{
			for(int i=0; i<skill.EventDataList.Count; i++)
			{
				GuardEventData eventData = skill.EventDataList[i];
				player.Receiver.SetEventData(eventData);
			}
			
			player.Animation.CrossFade(skill.Take);
		}
	}
}
