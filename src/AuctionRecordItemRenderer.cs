/*
 * Shows one auction win record: item count, winning price, winner name, time since the win, and
 * either an artifact image or a regular item icon. SetData stores the record and redraws at once,
 * and a click opens the record info popup with that same record.
 */
using System.Collections.Generic;
using UnityEngine;

public class AuctionRecordItemRenderer : MonoBehaviour
{
    public ItemIconRenderer itemRenderer;
    public UILabel itemCount;
    public UILabel itemWinTime;
    public UILabel itemWinPrice;
    public UILabel winnerName;
    public UITexture itemArtifactTexture;
    public UITexture itemArtifactFrame;

    private AuctionRecordItemInfo _itemInfo;

    public void SetData( AuctionRecordItemInfo itemInfo )
    {
        _itemInfo = itemInfo;
        // UpdateUI reads only _itemInfo, so the assignment has to come first.
        UpdateUI();
    }

    public void OnRecordItemClicked()
    {
        UI.UIManager.inst.OpenPopup( "Auction/AuctionHallRecordInfoPopup", new AuctionHallRecordInfoPopup.Parameter { auctionRecordItemInfo = _itemInfo } );
    }

    private void UpdateUI()
    {
        // A null record leaves every label showing what it showed before.
        if ( _itemInfo == null )
        {
            return;
        }

        itemCount.text = "x" + _itemInfo.itemCount;
        itemWinPrice.text = _itemInfo.itemWinPrice.ToString();
        winnerName.text = Utils.XLAT("exchange_history_winner") + _itemInfo.winerName;

        // Seconds since the win are split into whole days, leftover hours and leftover minutes;
        // for example, 93784 s gives 93784/3600/24 = 1 day, 26 % 24 = 2 hours and 184/60 = 3
        // minutes.
        int deltaSeconds = NetServerTime.inst.ServerTimestamp - _itemInfo.itemWinTime;
        int days = deltaSeconds / 3600 / 24;
        int hours = deltaSeconds / 3600 % 24;
        int minutes = deltaSeconds % 3600 / 60;

        Dictionary<string, string> para = new Dictionary<string, string>();
        // Zero days or zero hours become empty parts. Minutes are kept even at zero, so a fresh
        // win reads as 0 minutes, and only a negative gap drops them.
        para.Add( "d", days > 0 ? days.ToString() + Utils.XLAT( "chat_time_day" ) : string.Empty );
        para.Add( "h", hours > 0 ? hours.ToString() + Utils.XLAT( "chat_time_hour" ) : string.Empty );
        para.Add( "m", minutes >= 0 ? minutes.ToString() + Utils.XLAT( "chat_time_min" ) : string.Empty );
        itemWinTime.text = I2.Loc.ScriptLocalization.GetWithPara( "chat_time_display", para, true );

        // An artifact gets a fixed frame and the artifact config image, and the icon's equipment
        // frame is hidden. An unknown artifact id keeps the frame but leaves the texture as it
        // was.
        if ( _itemInfo.IsArtifact )
        {
            BuilderFactory.Instance.HandyBuild( itemArtifactFrame, "Texture/Equipment/frame_equipment_5", null, true, false, string.Empty );
            NGUITools.SetActive( itemRenderer.equipmentItemFrame.gameObject, false );
            NGUITools.SetActive( itemArtifactFrame.gameObject, true );
            ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get( _itemInfo.itemArtifactId );
            if ( artifactInfo != null )
            {
                BuilderFactory.Instance.HandyBuild( itemArtifactTexture, artifactInfo.ImagePath, null, true, false, string.Empty );
            }
        }
        else
        {
            // Setting ItemId runs the icon's SetData with the default prefix and widget settings.
            itemRenderer.ItemId = _itemInfo.itemId;
        }
    }
}
