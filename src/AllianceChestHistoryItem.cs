/*
 * Shows one chest history record in three labels: the chest name from the treasury vault config
 * for its configId, the sender name and the gold count.
 */
using UnityEngine;
using UI;
using I2.Loc;

public class AllianceChestHistoryItem : MonoBehaviour
{
    [SerializeField]
    UILabel _LabelChestName;

    [SerializeField]
    UILabel _LabelFromName;

    [SerializeField]
    UILabel _LabelGetCount;

    public void SetData(AllianceChestHistoryData chestData)
    {
        var configInfo = ConfigManager.inst.DB_AllianceTreasuryVaultMain.GetData(chestData.configId);
        // When no config is found, the name label keeps whatever text it already had.
        if (configInfo != null)
            _LabelChestName.text = configInfo.LocalChestName;

        // Falls back to the localized anonymous text when the sender name is null or empty.
        string name = ScriptLocalization.Get("id_anonymous");
        if (!string.IsNullOrEmpty(chestData.senderName))
            name = chestData.senderName;

        _LabelFromName.text = name;

        _LabelGetCount.text = chestData.gold.ToString();
    }
}
