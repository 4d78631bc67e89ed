/*
 * Shows one artifact's name, description, image and benefits. OnOpen takes the id from a
 * Parameter, and Initialize looks it up in the artifact config. OnClose disposes the benefit list
 * before the base close runs.
 */
using UnityEngine;

/// <summary>
/// Kingdom Artifact popup.
/// </summary>
public class KingdomArtifactPopup : global::UI.Popup
{
    public UILabel artifactName;
    public UILabel artifactDescription;
    public UITexture artifactTexture;
    public EquipmentBenefits benefitContent;

    private int artifactId;

    #region Override

    public override void OnOpen (global::UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen (orgParam);
        Parameter data = orgParam as Parameter;
        // If the parameter is missing or of another type, the id from the previous opening is
        // kept.
        if (data != null)
            artifactId = data.artifactId;
        Initialize ();
    }

    public override void OnClose (global::UI.UIControler.UIParameter orgParam)
    {
        Dispose ();
        base.OnClose (orgParam);
    }

    #endregion			

    #region Private

    private void Initialize ()
    {
        ArtifactInfo info = ConfigManager.inst.DB_Artifact.Get (artifactId);
        // An unknown id returns early and leaves the labels, texture and benefits as they were.
        if (info == null) return;
        if (info.benefits != null)
            benefitContent.Init (info.benefits);
        artifactName.text = info.Name;
        artifactDescription.text = info.Description;
        BuilderFactory.Instance.HandyBuild (artifactTexture, info.ImagePath, null);
    }

    #endregion

    #region Public

    public class Parameter : global::UI.Popup.PopupParameter
    {
        public int artifactId;
    }

    #endregion

    #region Button Handler

    public void OnCloseBtnPressed ()
    {
        global::UI.UIManager.inst.ClosePopup (ID);
    }

    /// <summary>
    /// The Okay and close buttons both end in ClosePopup with this popup's ID.
    /// </summary>
    public void OnOkayBtnPressed ()
    {
        OnCloseBtnPressed ();
    }

    void Dispose ()
    {
        benefitContent.Dispose ();
    }

    #endregion
}
