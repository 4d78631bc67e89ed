/*
 * Popup with full details for one artifact id taken from its Parameter: benefits, icon and frame,
 * description, and either the time limit of a time-limited artifact or the remaining protection
 * time of a normal one. ShowArtifactDetails draws the static parts once on show, while
 * ShowArtifactProtectedTime runs on show and then every second through the Oscillator subscription
 * that OnHide removes. Protection data comes from the player's world artifact record, and a
 * missing record is treated as unprotected.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;
using UI;

public class ArtifactDetailsPopup : UI.Popup
{
    public class Parameter : UI.Popup.PopupParameter
    {
        public int artifactId;
    }

    public UITexture artifactFrame;
    public UITexture artifactTexture;
    public UILabel artifactName;
    public UILabel artifactSpecificDesc;
    public UILabel artifactTimesLimitedText;
    public UILabel artifactProtectedTime;
    public GameObject artifactProtectedTimeNode;
    public UILabel artifactAvaliableTime;
    public GameObject artifactAvaliableTimeNode;
    public GameObject specialEffectNode;
    public UIScrollView scrollView;
    public UITable table;
    public EquipmentBenefits benefitContent;

    int _artifactId = 0;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter parameter = orgParam as Parameter;
        if (parameter != null)
        {
            _artifactId = parameter.artifactId;
        }

        AddEventHandler();
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        RemoveEventHandler();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void UpdateUI()
    {
        ShowArtifactDetails();
        ShowArtifactProtectedTime();
    }

    private void ShowArtifactDetails()
    {
        var artifact = ConfigManager.inst.DB_Artifact.Get(_artifactId);
        if (artifact == null)
            return;

        if (artifact.benefits != null)
        {
            benefitContent.Init(artifact.benefits);
        }

        //Set Icon
        BuilderFactory.Instance.HandyBuild(artifactTexture, artifact.ImagePath, null);

        //Set Description
        NGUITools.SetActive(artifactTimesLimitedText.gameObject, false);
        if (artifact.activeEffect == "magic_source_stone")
        {
            artifactSpecificDesc.text = artifact.GetSpecialDescription(artifact.deleteTypeParam, (int)artifact.activeEffectValue);
            Dictionary<string, string> para = new Dictionary<string, string>();
            // The full use count fills both sides of the fraction, so a value of 3 gives "3/3",
            // because this view has no purchase data to subtract uses from.
            para.Add("0", string.Format("{0}/{1}", (int)artifact.activeEffectValue2, (int)artifact.activeEffectValue2));
            artifactTimesLimitedText.text = I2.Loc.ScriptLocalization.GetWithPara("artifact_temp_peace_shields_remaining", para);
            NGUITools.SetActive(artifactTimesLimitedText.gameObject, true);
        }
        else
        {
            artifactSpecificDesc.text = artifact.Description;
        }
        // The special effect node is hidden when the description field is empty; nothing in this
        // popup shows it again.
        if (string.IsNullOrEmpty(artifact.description))
        {
            NGUITools.SetActive(specialEffectNode, false);
        }

        //Set Available Time
        if (artifact.IsTimeLimitArtifact)
        {
            // Time-limited and normal artifacts get different NGUI color tags on the name and
            // different frame images.
            artifactName.text = "[98339E]" + artifact.Name + "[-]";
            Dictionary<string, string> timeLimitPara = new Dictionary<string, string>();
            // The configured time limit is formatted into the "artifact_temp_time_num" text.
            timeLimitPara.Add("0", Utils.FormatTime(artifact.ArtifactLimitTime, false, false));
            artifactAvaliableTime.text = I2.Loc.ScriptLocalization.GetWithPara("artifact_temp_time_num", timeLimitPara);
            NGUITools.SetActive(artifactAvaliableTimeNode, true);
            NGUITools.SetActive(artifactProtectedTimeNode, false);
            BuilderFactory.Instance.HandyBuild(artifactFrame, artifact.TimeLimitedArtifactFramePath, null);
        }
        else
        {
            artifactName.text = "[E1A31D]" + artifact.Name + "[-]";
            ArtifactData artifactData = DBManager.inst.DB_Artifact.GetArtifactData(PlayerData.inst.userData.world_id, _artifactId);
            if (artifactData == null || artifactData.ProtectedLeftTime <= 0)
            {
                // Without active protection the protected-time node stays hidden, so the name
                // label moves down 50 units to fill the gap; the shift is relative to the label's
                // current position.
                artifactName.transform.localPosition = new Vector3(artifactName.transform.localPosition.x, artifactName.transform.localPosition.y - 50, 0);
            }
            BuilderFactory.Instance.HandyBuild(artifactFrame, artifact.NormalArtifactFramePath, null);
        }

        // The reposition is deferred by 0.05 s so the table lays out after the content set above.
        Utils.ExecuteInSecs(0.05f, () =>
        {
            table.repositionNow = true;
            table.Reposition();
            scrollView.ResetPosition();
        });
    }

    private void ShowArtifactProtectedTime()
    {
        var artifact = ConfigManager.inst.DB_Artifact.Get(_artifactId);
        if (artifact == null)
            return;

        // Time-limited artifacts skip this, leaving the protected-time node hidden as
        // ShowArtifactDetails set it.
        if (!artifact.IsTimeLimitArtifact)
        {
            ArtifactData artifactData = DBManager.inst.DB_Artifact.GetArtifactData(PlayerData.inst.userData.world_id, _artifactId);
            if (artifactData != null && artifactData.ProtectedLeftTime > 0)
            {
                artifactProtectedTime.text = Utils.FormatTime(artifactData.ProtectedLeftTime);
                NGUITools.SetActive(artifactProtectedTimeNode, true);
            }
            else
            {
                NGUITools.SetActive(artifactProtectedTimeNode, false);
            }
        }
    }

    private void OnSecondHandler(int time)
    {
        ShowArtifactProtectedTime();
    }

    #region Event
    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += OnSecondHandler;
    }

    private void RemoveEventHandler()
    {
        // Guards against the Oscillator instance no longer being available at the moment the popup
        // hides.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondHandler;
        }
    }
    #endregion
}
