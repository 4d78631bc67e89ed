/*
 * Renders one bookmark row: its type icon, name and coordinates, plus edit, delete, go-to and
 * share actions. SetData stores the bookmark and calls UpdateUI, which BookmarkPopup also calls
 * again when the bookmark's data changes. Edit opens BookmarkUpdatePopup with this bookmark.
 * Delete opens BookmarkDeletePopup whose yes callback sends the delete request. This row is
 * removed only when DB_Bookmark raises onDataReomve, which BookmarkPopup handles.
 */
using UI;
using System.Collections;
using UnityEngine;


public class BookmarkItemRenderer : MonoBehaviour
{
    public UIButton BT_shared;
    public UISprite m_TileIcon;
    public UILabel m_TileName;
    public UILabel m_K;
    public UILabel m_X;
    public UILabel m_Y;

	DB.Bookmark m_Bookmark;

    public void SetData(DB.Bookmark bookmark)
    {
        m_Bookmark = bookmark;

        UpdateUI();
    }

    public DB.Bookmark Bookmark
    {
        get { return m_Bookmark; }
    }

	public void UpdateUI()
    {
		m_TileIcon.spriteName = Utils.GetIconSpriteName (m_Bookmark.type);

		m_TileName.text = m_Bookmark.markName;

		m_K.text = m_Bookmark.coordinate.K.ToString ();
		m_X.text = m_Bookmark.coordinate.X.ToString ();
		m_Y.text = m_Bookmark.coordinate.Y.ToString ();

        // Sharing is only enabled when the player belongs to an alliance, that is, when allianceId
        // is not 0.
        BT_shared.isEnabled = !(PlayerData.inst.allianceId == 0);
    }

    public void OnEditClick()
    {
        var parameter = new BookmarkUpdatePopup.Parameter()
        {
			bookmark = m_Bookmark
        };
        UIManager.inst.OpenPopup("Bookmark/BookmarkUpdatePopup", parameter);
    }

    public void OnDeleteClick()
    {
        var parameter = new BookmarkDeletePopup.Parameter ()
        {
			onYes = () => {
				Hashtable hash = m_Bookmark.Encode();
				hash.Add("uid", PlayerData.inst.uid);
				// The request has no response callback; the list reacts only through the bookmark
				// DB's removal event.
				MessageHub.inst.GetPortByAction("Player:deleteBookmark").SendRequest(hash, null, true);
			}
        };
        UIManager.inst.OpenPopup("Bookmark/BookmarkDeletePopup", parameter);
    }

    public void OnGotoClick()
    {
        // All popups close first so the map is visible when it moves to the coordinate and marks
        // it with a circle.
        UIManager.inst.CloseAllPopup();
		PVPSystem.Instance.Map.GotoLocation (m_Bookmark.coordinate);
		PVPSystem.Instance.Map.ShowCircleAt(m_Bookmark.coordinate);
    }

    public void OnSharedClick()
    {
        // Sharing is limited by a timestamp stored in PlayerPrefsEx: a share goes through only
        // when more than 30 units of server time have passed since the stored value. The stored
        // time is updated and saved before the chat message is sent.
        if ((NetServerTime.inst.ServerTimestamp - PlayerPrefsEx.GetInt("bookmarch_shared_time")) > 30)
        {
            PlayerPrefsEx.SetInt("bookmarch_shared_time", NetServerTime.inst.ServerTimestamp);
            PlayerPrefsEx.Save();
            ChatMessageManager.SendBookmark(m_Bookmark.coordinate);
            ToastManager.Instance.AddBasicToast("toast_coordinates_shared_success");
        }
        else
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_share_coordinates_warning"), null, 4f, false);
        }
    }
}
