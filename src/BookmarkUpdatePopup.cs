/*
 * Shows a popup that edits an existing bookmark's name and type. OnShow stores the bookmark passed
 * in and calls UpdateUI, which fills the coordinates and name and turns on the toggle for the
 * current type. OnUpdatePressed writes the input text and the selected type into that bookmark,
 * sends it with the player's uid on the "Player:modifyBookmark" port, and closes the popup.
 */
using System.Collections;
using UI;

public class BookmarkUpdatePopup : Popup
{
    public class Parameter : Popup.PopupParameter
	{
        public DB.Bookmark bookmark;
	}

    public UILabel m_K;
    public UILabel m_X;
    public UILabel m_Y;
    public UIToggle[] m_Toggles;
    public UIInput m_Input;

    /// <summary>
    /// The bookmark handed in by the row's edit action; OnUpdatePressed changes its name and type.
    /// </summary>
    private DB.Bookmark m_Bookmark;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        var param = orgParam as Parameter;
        m_Bookmark = param.bookmark;

        UpdateUI();
    }

    public void UpdateUI()
    {
		m_K.text = m_Bookmark.coordinate.K.ToString();
		m_X.text = m_Bookmark.coordinate.X.ToString();
		m_Y.text = m_Bookmark.coordinate.Y.ToString();

		m_Input.value = m_Bookmark.markName;
		// GetIndex maps types 0–2 to the same toggle index, and any other type selects the first
		// toggle.
		m_Toggles[GetIndex(m_Bookmark.type)].Set(true);
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnToggleChanged()
    {
        // The prefab's toggles call this; the type is read from them in OnUpdatePressed.
    }

    public void OnUpdatePressed()
    {
		// Fields are set before encoding, so the sent hashtable carries the edited name and type.
		m_Bookmark.markName = m_Input.value;
		m_Bookmark.type = GetBookmarkType();

		Hashtable hash = m_Bookmark.Encode();
        hash.Add("uid", PlayerData.inst.uid);
        MessageHub.inst.GetPortByAction("Player:modifyBookmark").SendRequest(hash, (bool ret, object data) =>
        {
            ToastManager.Instance.AddBasicToast("toast_bookmark_success");
        },true);

        // Closes right after sending; the success toast comes later from the callback, which
        // ignores ret.
        OnClosePressed();
    }

    private int GetSelectedIndex()
    {
        for (int i = 0; i < m_Toggles.Length; i++)
        {
            if (m_Toggles[i].value)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The type is read from the toggles on update. If no toggle is active, the type saves as 0.
    /// </summary>
    private int GetBookmarkType()
    {
        switch(GetSelectedIndex())
        {
            case 0: return 0;
            case 1: return 1;
            case 2: return 2;
        }
        return 0;
    }

    /// <summary>
    /// Type 0–2 maps to the toggle with the same index; unknown types fall back to 0.
    /// </summary>
    private int GetIndex(int type)
    {
        switch (type)
        {
            case 0: return 0;
            case 1: return 1;
            case 2: return 2;
        }
        return 0;
    }
}
