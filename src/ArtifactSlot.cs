using DB;
using UnityEngine;

/// <summary>
/// One artifact slot of a player's hero in the profile: the artifact worn in the slot (icon and
/// frame), or the empty slot. The player's own slot opens the artifact dialog of the slot.
/// </summary>
public class ArtifactSlot : MonoBehaviour
{
    public const string ARTIFACT_DIALOG = "Artifact/PlayerArtifactDialog";

    /// <summary>
    /// The hero's slot shown here.
    /// </summary>
    public int slotIndex;
    public UITexture artifactIcon;
    public UITexture artifactFrame;
    public GameObject emptyNode;

    private long _uid;

    /// <summary>
    /// The slot of the lord of that city (the profile passes its city's id).
    /// </summary>
    public void RefreshForPlayer(long cityId)
    {
        CityData city = DBManager.inst.DB_City.Get(cityId);
        _uid = city != null ? city.uid : 0;
        DB.HeroData heroData = DBManager.inst.DB_hero.Get(_uid);
        ArtifactData artifactData = heroData != null ? heroData.GetArtifactBySlotIndex(slotIndex) : null;
        ArtifactInfo artifactInfo = artifactData != null ? ConfigManager.inst.DB_Artifact.Get(artifactData.ArtifactId) : null;
        NGUITools.SetActive(emptyNode, artifactInfo == null);
        NGUITools.SetActive(artifactIcon.gameObject, artifactInfo != null);
        NGUITools.SetActive(artifactFrame.gameObject, artifactInfo != null);
        if (artifactInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(artifactIcon, artifactInfo.ImagePath, null);
            BuilderFactory.Instance.HandyBuild(artifactFrame, artifactInfo.NormalArtifactFramePath, null);
        }
    }

    public void OnSlotClick()
    {
        if (_uid != PlayerData.inst.uid)
            return;
        UI.UIManager.inst.OpenDlg(ARTIFACT_DIALOG, new PlayerArtifactDialog.Parameter() { ArtifactSlotIndex = slotIndex }, true, true, true);
    }
}
