/*
 * Shows one artifact in a list: its icon and name come from the artifact config, an equipped tag
 * comes from the player's hero data, and a highlight tag is set by the caller. Clicks are reported
 * through OnClicked with the stored artifact data.
 */
using System;
using UnityEngine;

public class ArtifactItem : MonoBehaviour 
{
    [SerializeField] private GameObject _rootTagEquiped;
    [SerializeField] private UITexture _textureIcon;
    [SerializeField] private GameObject _rootTagHighlight;
    [SerializeField] private UILabel _labelName;

    protected DB.ArtifactData _artifactData;
    public Action<DB.ArtifactData> OnClicked = null;

    public DB.ArtifactData ArtifactData
    {
        get { return _artifactData; }
    }

    public void SetArtifactData(DB.ArtifactData artifactData)
    {
        // A null artifact hides the item and leaves the data stored earlier in place.
        if (null == artifactData)
        {
            gameObject.SetActive(false);
            return;
        }
        
        gameObject.SetActive(true);
        _artifactData = artifactData;

        var artifactInfo = ConfigManager.inst.DB_Artifact.Get(_artifactData.ArtifactId);
        // If the config has no entry for this id, the icon and name keep their earlier values.
        if (null != artifactInfo)
        {
            BuilderFactory.Instance.HandyBuild(_textureIcon, artifactInfo.ImagePath, null);
            if (_labelName)
            {
                _labelName.text = artifactInfo.Name;
            }
        }

        var heroData = PlayerData.inst.heroData;
        _rootTagEquiped.SetActive(null != heroData && heroData.IsArtifactEquiped(_artifactData.ArtifactId));
    }

    public void SetHighlight(bool highLight)
    {
        _rootTagHighlight.SetActive(highLight);
    }

    #region Callback
    public void OnButtonClicked()
    {
        if(null != OnClicked)
        {
            // Passes null if SetArtifactData has never stored any data.
            OnClicked(_artifactData);
        }   
    }
    #endregion
}
