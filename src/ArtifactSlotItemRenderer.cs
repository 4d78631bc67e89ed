/*
 * Renders one row of ArtifactDlg's list: the artifact's image and name, then either a
 * how-to-obtain hint or the holder's name, coordinates and away status. SetData records the name
 * label's printed width and the view icon's position before UpdateUI changes the text, and
 * UpdateUI uses those values to slide the icon so it stays right after the name. The click
 * handlers open the description or details popup, or close the dialog and jump to the holder's
 * tile.
 */
using UnityEngine;


public class ArtifactSlotItemRenderer : MonoBehaviour {
    public UITexture artifactTexture;
    public UILabel artifactName;
    public UILabel ownerName;
    public UILabel ownerLocation;
    public UILabel getMethodHint;
    public UISprite nameLineSprite;
    public UISprite viewIconSprite;
    public UISprite getMethodLineSprite;
    public UILabel ownerStatus;

    public GameObject noOwnerHintNode;
    public GameObject ownerDetailNode;

    private ArtifactDlg.ArtifactItemInfo _artifactItemInfo;
    private float _originNameWidth;
    private Vector3 _originViewIconPosition;

    public void SetData(ArtifactDlg.ArtifactItemInfo artifactItemInfo)
    {
        _artifactItemInfo = artifactItemInfo;
        // Taken before the name text changes, as the baseline for the icon offset.
        _originNameWidth = artifactName.printedSize.x;
        _originViewIconPosition = viewIconSprite.transform.localPosition;

        UpdateUI();
    }

    private void UpdateUI()
    {
        if (_artifactItemInfo == null)
            return;

        var _artifactInfo = ConfigManager.inst.DB_Artifact.Get(_artifactItemInfo.artifactId);
        if (_artifactInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(artifactTexture, _artifactInfo.ImagePath, null, true, false, string.Empty);
            artifactName.text = _artifactInfo.Name;
        }

        // An ownerUid of zero or below means the artifact has no holder.
        if (_artifactItemInfo.ownerUid <= 0)
        {
            getMethodHint.text = Utils.XLAT("artifact_how_to_obtain");
            getMethodLineSprite.width = getMethodHint.width;
        }
        else
        {
            ownerName.text = Utils.XLAT("id_bearer") + _artifactItemInfo.ownerName;
            // Coordinates are shown only for valid positions inside the player's own kingdom,
            // because the jump handler uses the player's world id.
            if (_artifactItemInfo.mapX >= 0 && _artifactItemInfo.mapY >= 0 && _artifactItemInfo.isInHomeKingdom)
            {
                ownerLocation.text = string.Format("X: {0} Y: {1}", _artifactItemInfo.mapX, _artifactItemInfo.mapY);
                NGUITools.SetActive(ownerLocation.transform.parent.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(ownerLocation.transform.parent.gameObject, false);
            }

        }


        // Example: if the name first printed 100 wide and the label is now 140 wide, the view icon
        // moves 40 to the right; the underline is set to twice the label width.
        var _originNameOffset = artifactName.width - _originNameWidth;
        nameLineSprite.width = artifactName.width * 2;
        viewIconSprite.transform.localPosition = new Vector3(_originViewIconPosition.x + _originNameOffset,
                                                            _originViewIconPosition.y,
                                                            _originViewIconPosition.z);

        // Only one of the hint and detail nodes is active at a time; the status label shows only
        // when the artifact is away from its home kingdom.
        NGUITools.SetActive(noOwnerHintNode, _artifactItemInfo.ownerUid <= 0);
        NGUITools.SetActive(ownerDetailNode, _artifactItemInfo.ownerUid > 0);
        NGUITools.SetActive(ownerStatus.gameObject, !_artifactItemInfo.isInHomeKingdom);
    }

    public void OnMoreDescriptionClickHandler()
    {
        UI.UIManager.inst.OpenPopup("Artifact/ArtifactDescriptionPopup", new ArtifactDescriptionPopup.Parameter { artifactId = _artifactItemInfo.artifactId });
    }

    public void OnOwnerLocationClickHandler()
    {
        // Closes the top dialog first, then moves to the tile in the player's own world.
        UI.UIManager.inst.CloseDlg(null);
        LPTile tile = new LPTile();
        tile.k = PlayerData.inst.userData.world_id;
        tile.x = _artifactItemInfo.mapX;
        tile.y = _artifactItemInfo.mapY;
        LinkerHub.Instance.LHGotoTile(tile);
    }

    public void OnArtifactNameClickHandler()
    {
        UI.UIManager.inst.OpenPopup("Artifact/ArtifactDetailsPopup", new ArtifactDetailsPopup.Parameter { artifactId = _artifactItemInfo.artifactId });
    }
}
