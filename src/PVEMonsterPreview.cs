/*
 * Loads and shows the 3D model for a world-map tile under this object's transform.
 * InitializeCharacter picks a model type from the tile, then loads the prefab for that type
 * asynchronously. Its callback removes any earlier model through Clear, so only one instance stays
 * under this object.
 */
using UnityEngine;
using DB;

public class PVEMonsterPreview : MonoBehaviour
{
    /// <summary>
    /// The model currently shown; Clear destroys it and resets the field to null.
    /// </summary>
    private GameObject m_Instance;

    public void InitializeCharacter(TileData tileData)
    {
        string type = string.Empty;
        // World and kingdom bosses take their type from static config found through the boss
        // record's configId; every other tile type uses the encounter config, if there is one.
        switch (tileData.TileType)
        {
            case TileType.WorldBoss:
                WorldBossData worldBoss = DBManager.inst.DB_WorldBossDB.Get(tileData.ResourceId );
                WorldBossStaticInfo bossInfo = ConfigManager.inst.DB_WorldBoss.GetData(worldBoss.configId);
                type = bossInfo.Type;
                break;
            case TileType.KingdomBoss:
                KingdomBossData kingdomBoss = DBManager.inst.DB_KingdomBossDB.Get(tileData.ResourceId);
                KingdomBossStaticInfo kingdomBossInfo = ConfigManager.inst.DB_KingdomBoss.GetItem(kingdomBoss.configId);
                type = kingdomBossInfo.Type;
                break;
            default:
                WorldEncounterData data = ConfigManager.inst.DB_WorldEncount.GetData(tileData.ResourceId);
                if (data != null)
                {
                    type = data.type;
                }
                break;
        }
        // An empty type, e.g. an encounter with no config, loads nothing and leaves any earlier
        // model in place.
        if (string.IsNullOrEmpty(type))
        {
            D.warn("prefab monster is empty");
        }
        else
        {
            AssetManager.Instance.LoadAsync(ConfigWorldEncounter.GetMonsterPrefabPath(type), (o, ret) =>
            {
                try
                {
                    // Clearing first makes a repeated load replace the old model instead of adding
                    // a second one.
                    Clear();
                    GameObject prefab = o as GameObject;
                    m_Instance = GameObject.Instantiate(prefab);
                    m_Instance.transform.parent = this.transform;
                    // Every type except dragon is moved to (-23, 72, 0) in local space; stoneman
                    // is also scaled to half size.
                    if (type != "dragon")
                    {
                        m_Instance.transform.localPosition = new Vector3(-23f, 72f, 0);
                    }

                    if (type == "stoneman")
                    {
                        m_Instance.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    }
                    NGUITools.SetLayer(m_Instance, LayerMask.NameToLayer("UI3D"));
                    // The loaded asset is released once its copy exists.
                    AssetManager.Instance.UnLoadAsset(ConfigWorldEncounter.GetMonsterPrefabPath(type));
                }
                catch
                {
                    // If any step throws, the partly built model is removed.
                    Clear();
                }
            }, null);
        }
    }

    private void Clear()
    {
        if (m_Instance)
        {
            GameObject.Destroy(m_Instance);
            m_Instance = null;
        }
    }
}
