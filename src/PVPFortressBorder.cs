/*
 * Draws an alliance fortress zone border under the kingdom map's Fortress object.
 * BuildZoneBorderMesh stores the border data, creates the static mesh on first use and rebuilds
 * it, then calls UpdateZoneBorderColor. That picks green plus an extra dynamic mesh when the
 * player is in the border's alliance, and red with no dynamic mesh otherwise. Dispose drops the
 * data and destroys both meshes.
 */
using UnityEngine;
using DB;

public class PVPFortressBorder
{
    /// <summary>
    /// Each mesh is a prefab copy owned by this object and destroyed through the Destroy* helpers.
    /// </summary>
    private ZoneBorderMesh m_StaticBorderMesh;
    private ZoneBorderMesh m_DynamicBorderMesh;

    private ZoneBorderData m_ZoneBorderData;

    public ZoneBorderData ZoneBorderData
    {
        get { return m_ZoneBorderData; }
    }

    public void Dispose()
    {
        m_ZoneBorderData = null;
        DestroyStaticZoneBorderMesh();
        DestroyDynamicZoneBorderMesh();
    }

    void DestroyStaticZoneBorderMesh()
    {
        if (m_StaticBorderMesh)
        {
            GameObject.Destroy(m_StaticBorderMesh.gameObject);
            
            m_StaticBorderMesh = null;
        }
    }

    void DestroyDynamicZoneBorderMesh()
    {
        if (m_DynamicBorderMesh)
        {
            GameObject.Destroy(m_DynamicBorderMesh.gameObject);

            m_DynamicBorderMesh = null;
        }
    }

    public void BuildZoneBorderMesh(ZoneBorderData borderData)
    {
        m_ZoneBorderData = borderData;

        InitStaticMeshOnce();

        m_StaticBorderMesh.BuildMesh(m_ZoneBorderData);

        UpdateZoneBorderColor();
    }

    /// <summary>
    /// The static mesh is created only while none exists, so repeated builds reuse one object.
    /// </summary>
    void InitStaticMeshOnce()
    {
        if (!m_StaticBorderMesh)
        {
            GameObject borderObj = AssetManager.Instance.HandyLoad("Prefab/Kingdom/FORTRESS_BORDER", null) as GameObject;
            GameObject newObj = Utils.DuplicateGOB(borderObj, PVPSystem.Instance.Map.Fortress);
            newObj.transform.localPosition = Vector3.zero;
            newObj.transform.localScale = Vector3.one;
            m_StaticBorderMesh = newObj.GetComponent<ZoneBorderMesh>();
        }
    }

    /// <summary>
    /// Reads m_ZoneBorderData, so it expects BuildZoneBorderMesh to have run first. An alliance ID
    /// of 0 means the player has no alliance, and that case is shown red like a foreign alliance.
    /// </summary>
    public void UpdateZoneBorderColor()
    {
        Color color = Color.white;
        long allianceId = PlayerData.inst.allianceId;

        if (allianceId == 0)
        {
            DestroyDynamicZoneBorderMesh();
            color = Color.red;
        }
        else if (allianceId == m_ZoneBorderData.AllianceID)
        {
            BuildDynamicMesh(m_ZoneBorderData);
            color = Color.green;
        }
        else
        {
            DestroyDynamicZoneBorderMesh();
            color = Color.red;
        }

        if (m_StaticBorderMesh)
        {
            m_StaticBorderMesh.SetColor(color);
        }

        if (m_DynamicBorderMesh)
        {
            m_DynamicBorderMesh.SetColor(color);
        }
    }

    /// <summary>
    /// Creates the dynamic mesh on first use and rebuilds it from the stored border data each time.
    /// </summary>
    void BuildDynamicMesh(ZoneBorderData zoneBorderData)
    {
        if (!m_DynamicBorderMesh)
        {
            GameObject borderObj = AssetManager.Instance.HandyLoad("Prefab/Kingdom/FORTRESS_BORDER_DYNAMIC", null) as GameObject;
            GameObject newObj = Utils.DuplicateGOB(borderObj, PVPSystem.Instance.Map.Fortress);
            newObj.transform.localPosition = Vector3.zero;
            newObj.transform.localScale = Vector3.one;
            m_DynamicBorderMesh = newObj.GetComponent<ZoneBorderMesh>();
        }

        m_DynamicBorderMesh.BuildMesh(m_ZoneBorderData);
    }
}
