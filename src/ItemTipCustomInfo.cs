/*
 * Shows a tip built from text and image paths supplied by the caller, not from item config, in
 * three labels and two textures. A null ItemTipData leaves every widget unchanged.
 */
using UnityEngine;

public class ItemTipCustomInfo : MonoBehaviour
{
    [SerializeField]
    private UILabel _labelTipText = null;
    [SerializeField]
    private UILabel _labelTipName = null;
    [SerializeField]
    private UILabel _labelTipDesc = null;
    [SerializeField]
    private UITexture _textureIcon = null;
    [SerializeField]
    private UITexture _textureFrame = null;

    public void SetData(ItemTipData itemTipData)
    {
        if (itemTipData == null)
        {
            return;
        }

        _labelTipText.text = itemTipData.tipText;
        _labelTipName.text = itemTipData.tipName;
        _labelTipDesc.text = itemTipData.tipDesc;
        // An empty or null path clears the texture, so an earlier image is not left showing.
        if (string.IsNullOrEmpty(itemTipData.iconPath) == true)
        {
            _textureIcon.mainTexture = null;
        }
        else
        {
            // A format string holding only {0} yields the path itself.
            string iconPath = string.Format("{0}", itemTipData.iconPath);
            BuilderFactory.Instance.HandyBuild(_textureIcon, iconPath, null, true, true);
        }

        if (string.IsNullOrEmpty(itemTipData.framePath) == true)
        {
            _textureFrame.mainTexture = null;
        }
        else
        {
            BuilderFactory.Instance.HandyBuild(_textureFrame, itemTipData.framePath, null, true, true);
        }
    }

    /// <summary>
    /// Holds the five values that SetData copies; the two paths are loaded with
    /// BuilderFactory.HandyBuild.
    /// </summary>
    public class ItemTipData
    {
        public string tipText;
        public string tipName;
        public string tipDesc;
        public string iconPath;
        public string framePath;

        public ItemTipData(string tipText, string tipName, string tipDesc, string iconPath, string framePath)
        {
            this.tipText = tipText;
            this.tipName = tipName;
            this.tipDesc = tipDesc;
            this.iconPath = iconPath;
            this.framePath = framePath;
        }
    }
}
