/*
 * Shows a wonder's state and the hit effect it receives. UpdateUI toggles the peace shield and the
 * golden sword from the tile's wonder data, and Reset hides both. The "wonder_tower_attack"
 * subscription lasts from Awake to OnDestroy. Any message with a tower_id plays the effect,
 * whichever tile it names, unlike the tower side, which checks its own tile.
 */
using UnityEngine;
using System.Collections;

public class WonderVFX : MonoBehaviour, IConstructionController
{
    public RendererSortingLayerIdModifier m_PeaceShield;
    public GameObject m_GoldenSword;
    public GameObject m_hit0;
    public GameObject m_hit1;

    private TileData m_TileData;

    #region IConstructionController implementation

    public void OnInitialize ()
    {
        MessageHub.inst.GetPortByAction("wonder_tower_attack").AddEvent(OnWonderTowerAttack);
    }

    public void OnFinalize ()
    {
        MessageHub.inst.GetPortByAction("wonder_tower_attack").RemoveEvent(OnWonderTowerAttack);
    }

    public void UpdateUI (TileData tile)
    {
        m_TileData = tile;
        if (m_TileData != null && m_TileData.WonderData != null)
        {
            if (m_PeaceShield)
            {
                m_PeaceShield.gameObject.SetActive(m_TileData.WonderData.CanShowPeaceShield);
            }

            if (m_GoldenSword)
            {
                m_GoldenSword.SetActive(m_TileData.WonderData.CanShowGoldenSword);
            }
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

        if (m_GoldenSword)
        {
            m_GoldenSword.SetActive(false);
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
        Hashtable ht = data as Hashtable;
        if (ht != null)
        {
            if (ht.ContainsKey("tower_id"))
            {
                // int.Parse throws if the text is not an integer; the id only chooses the sound
                // and the effect, not whether one plays.
                int tower_id = int.Parse(ht["tower_id"].ToString());
                PlayAttackEffect(tower_id);
            }
        }
    }

    const string vfx1path = "Prefab/VFX/fx_wonder_hit_new";
    const string vfx2path = "Prefab/VFX/fx_wonder_hit_fire";

    /// <summary>
    /// Skipped while this object is inactive. Fire and flame towers use the fire receive sound and
    /// the fire hit effect, and every other id uses the lightning ones; the effect spawns under the
    /// "VFX" child.
    /// </summary>
    private void PlayAttackEffect(int towerid)
    {
        if(!gameObject.activeSelf)
        {
            return;
        }
        string path = vfx1path;
        if (towerid == (int)Wonder_TOWER_ID.FIRE || towerid == (int)Wonder_TOWER_ID.FLAME)
        {
            AudioManager.Instance.PlaySound("sfx_kingdom_wonder_fire_receive", false);
            path = vfx2path;
        }
        else
        {
            AudioManager.Instance.PlaySound("sfx_kingdom_wonder_lightning_receive", false);
        }
        long vfxId = VfxManager.Instance.CreateAndPlay(path, transform.FindChild("VFX"));
        GameObject attackvfx = VfxManager.Instance.Get(vfxId).gameObject;
        RendererSortingLayerIdModifier VFXsorting = attackvfx.GetComponent<RendererSortingLayerIdModifier>();
        // Copies the shield's sorting layer, set through SetSortingLayerID, so the hit effect
        // draws on the same layer as the shield.
        if (m_PeaceShield)
        {
            VFXsorting.SortingLayerName = m_PeaceShield.SortingLayerName;
        }
    }
}
