/*
 * Popup that shows an artifact's config name and its gain-method text for the id passed in its
 * Parameter, leaving the labels untouched if that id is not in config.
 */
using UnityEngine;
using DB;
using UI;

public class ArtifactDescriptionPopup : UI.Popup
{
    public class Parameter : UI.Popup.PopupParameter
    {
        public int artifactId;
    }

    public UILabel artifactName;
    public UILabel artifactSpecificDesc;

    /// <summary>
    /// Stays 0 when OnShow receives no matching Parameter.
    /// </summary>
    int _artifactId = 0;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter parameter = orgParam as Parameter;
        if (parameter != null)
        {
            _artifactId = parameter.artifactId;
        }

        UpdateUI();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void UpdateUI()
    {
        var artifact = ConfigManager.inst.DB_Artifact.Get(_artifactId);
        if (artifact == null)
            return;

        artifactName.text = artifact.Name;
        artifactSpecificDesc.text = artifact.GainMethodDescription;
    }
}
