/*
 * Plays a wonder tower's attack effect when a "wonder_tower_attack" message names this tile's
 * tower. The component subscribes in Awake and unsubscribes in OnDestroy, and the handler ignores
 * messages until UpdateUI has supplied a tile. An attack plays a sound, spawns an effect under the
 * "Holo" child on the peace shield's sorting layer, and then either rotates the effect or moves it
 * toward the wonder's tile.
 */
using UnityEngine;
using System.Collections;

public class WonderTowerVFX : MonoBehaviour, IConstructionController
{
    const string vfx1path = "Prefab/VFX/fx_wonder_attack_new";
    const string vfx2path = "Prefab/VFX/fx_wonder_attack_fire";

    public RendererSortingLayerIdModifier m_PeaceShield;
    
    private TileData m_TileData;

    /// <summary>
    /// Holds the attacking tower's id for PlayAttackEffect, which takes no arguments so that
    /// Utils.ExecuteInSecs can schedule it for the repeated fire and flame effects.
    /// </summary>
    private int towerid;

    #region IConstructionController implementation

    public void OnInitialize ()
    {
        MessageHub.inst.GetPortByAction("wonder_tower_attack").AddEvent(OnWonderTowerAttack);
    }

    public void OnFinalize ()
    {
        MessageHub.inst.GetPortByAction("wonder_tower_attack").RemoveEvent(OnWonderTowerAttack);
    }

    /// <summary>
    /// Stores the tile that later attack messages are matched against, and shows the peace shield
    /// only when tower data exists and allows it.
    /// </summary>
    public void UpdateUI (TileData tile)
    {
        m_TileData = tile;
        if (m_TileData != null && m_TileData.WonderTowerData != null && m_PeaceShield)
        {
            m_PeaceShield.gameObject.SetActive(m_TileData.WonderTowerData.CanShowPeaceShield);
        }
    }
    #endregion

    void Awake()
    {
        OnInitialize();
    }

    void OnDestroy()
    {
        OnFinalize();
    }

    public void Reset()
    {
        if (m_PeaceShield)
        {
            m_PeaceShield.gameObject.SetActive(false);
        }
    }

    public void SetSortingLayerID(int sortingLayerID)
    {
        if (m_PeaceShield)
        {
            m_PeaceShield.SortingLayerName = SortingLayer.IDToName(sortingLayerID);
        }
    }

    void OnWonderTowerAttack(object data)
    {
        if (m_TileData == null)
        {
            return;
        }

        Hashtable ht = data as Hashtable;
        if (ht != null)
        {
            if (ht.ContainsKey("tower_id"))
            {
                // int.Parse throws if the value's text is not an integer. Only a message whose id
                // equals this tile's ResourceId triggers an effect.
                int tower_id = int.Parse(ht["tower_id"].ToString());
                if(tower_id == m_TileData.ResourceId)
                {
                    towerid = tower_id;
                    PlayAttackEffect();
                    // Fire and flame towers play the effect three times, now, after 0.8 seconds
                    // and after 2 seconds, and each delayed call checks again whether the object
                    // is still active.
                    if(towerid == (int)Wonder_TOWER_ID.FIRE || towerid == (int)Wonder_TOWER_ID.FLAME)
                    {
                        Utils.ExecuteInSecs(0.8f,PlayAttackEffect);
                        Utils.ExecuteInSecs(2,PlayAttackEffect);
                    }
                }
            }
        }
    }

    private void PlayAttackEffect()
    {
		if(!gameObject.activeSelf)
		{
			return;
		}

        //计算目标位置
        Coordinate loc = WonderUtils.GetWonderLocation();
        // The target is the wonder's tile on the same K as this tower; when that tile has no
        // loaded asset there is nothing to aim at, so nothing plays.
        loc.K = m_TileData.Location.K;
        TileData tileTarget = PVPMapData.MapData.GetTileAt(loc);
        if(null == tileTarget.TileView.TileAsset)
        {
            return;
        }
        Vector3 tarpos = tileTarget.TileView.TileAsset.transform.position;

        string path = vfx1path;
        if (towerid == (int)Wonder_TOWER_ID.FIRE || towerid == (int)Wonder_TOWER_ID.FLAME)
        {
            AudioManager.Instance.PlaySound("sfx_kingdom_miniwonder_fire_attack", false);
            path = vfx2path;
        }
        else
        {
            AudioManager.Instance.PlaySound("sfx_kingdom_miniwonder_lightning_attack", false);
        }

        long vfxId = VfxManager.Instance.CreateAndPlay(path, transform.FindChild("Holo"));
        GameObject attackvfx = VfxManager.Instance.Get(vfxId).gameObject;
        // The effect takes the shield's sorting layer, which SetSortingLayerID keeps in step with
        // the construction, so both draw on the same layer.
        RendererSortingLayerIdModifier VFXsorting = attackvfx.GetComponent<RendererSortingLayerIdModifier>();
        if(m_PeaceShield)
        {
            VFXsorting.SortingLayerName = m_PeaceShield.SortingLayerName;
        }
        // Thunder and ice effects stay in place and are only turned a quarter turn about x, in
        // opposite directions; fire and flame effects travel to the target; any other id keeps the
        // spawned pose.
        switch (towerid)
        {
            case (int)Wonder_TOWER_ID.THUNDER:
                attackvfx.transform.localEulerAngles = new Vector3(90, 0, 0);
                break;
            case (int)Wonder_TOWER_ID.FIRE:
                Hit(attackvfx, tarpos);
                break;
            case (int)Wonder_TOWER_ID.ICE:
                attackvfx.transform.localEulerAngles = new Vector3(-90, 0, 0);
                break;
            case (int)Wonder_TOWER_ID.FLAME:
                Hit(attackvfx, tarpos);
                break;
        }
    }


    /// <summary>
    /// Moves the effect in world space to the target at constant speed over 0.6 seconds.
    /// </summary>
    private void Hit(GameObject go, Vector3 tarpos)
    {
        Hashtable argsTable = iTween.Hash("position", tarpos, "time", 0.6, "easetype", iTween.EaseType.linear, "islocal", false);
        iTween.MoveTo(go, argsTable);
    }

}
