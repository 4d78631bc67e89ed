using System.Collections;
using UnityEngine;

/// <summary>
/// The marker on the tile picked as the target of a single-target spell, with the button that
/// casts it there: a temple skill through the alliance temple, a king skill through the king.
/// Casting leaves the casting mode at once, without waiting for the reply.
/// </summary>
public class SingleCastSpellSelection : MonoBehaviour
{
    public UIButton m_CastButton;

    private TempleSkillInfo m_TempleSkillInfo;
    private KingSkillInfo m_KingSkillInfo;
    private TileData m_TileData;

    public void SetData(TempleSkillInfo skillInfo, TileData tileData)
    {
        m_TempleSkillInfo = skillInfo;
        m_KingSkillInfo = null;
        m_TileData = tileData;
        UpdateButton();
    }

    public void SetData(KingSkillInfo skillInfo, TileData tileData)
    {
        m_KingSkillInfo = skillInfo;
        m_TempleSkillInfo = null;
        m_TileData = tileData;
        UpdateButton();
    }

    private void UpdateButton()
    {
        if (m_CastButton == null || m_TileData == null)
        {
            return;
        }
        string tips = string.Empty;
        m_CastButton.isEnabled = m_TempleSkillInfo != null
            ? Utils.CanSpellToTargetTile(m_TempleSkillInfo, m_TileData, ref tips)
            : Utils.CanSpellToTargetTile(m_KingSkillInfo, m_TileData, ref tips);
    }

    public void OnCastButtonPressed()
    {
        if (m_TileData == null)
        {
            return;
        }
        Coordinate location = m_TileData.Location;
        if (m_TempleSkillInfo != null)
        {
            Hashtable target = new Hashtable();
            target["x"] = location.X;
            target["y"] = location.Y;
            ArrayList allTarget = new ArrayList();
            allTarget.Add(target.Clone());
            Hashtable postData = new Hashtable();
            postData["config_id"] = m_TempleSkillInfo.internalId;
            postData["target"] = target;
            postData["all_target"] = allTarget;
            MessageHub.inst.GetPortByAction(PortType.ALLIANCE_TEMPLE_CASTSPELL).SendRequest(postData, null, true);
        }
        else if (m_KingSkillInfo != null)
        {
            Hashtable postData = new Hashtable();
            postData["skill_id"] = m_KingSkillInfo.internalId;
            postData["params"] = Utils.Hash("k", location.K, "x", location.X, "y", location.Y);
            MessageHub.inst.GetPortByAction(PortType.KING_CAST_KING_SKILL).SendRequest(postData, null, true);
        }
        PVPSystem.Instance.Map.EnterNormalMode();
    }
}
