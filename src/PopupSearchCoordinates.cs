/*
 * Lets the player type a kingdom and X/Y tile and jump the world map there. The target lives in
 * one static coordinate that Init seeds from the player's city and that every instance shares, so
 * it persists between openings. Each input handler parses its field, clamps the value into range
 * and writes the clamped value back into the field. Go then fills in a kingdom if needed and calls
 * the map's GotoLocation.
 */
using System;
using DB;
using UI;

public class PopupSearchCoordinates : Dialog
{
    public UIInput KInput;
    public UIInput XInput;
    public UIInput YInput;
    public UIButton GotoButton;

    private static Coordinate m_Location;    

    public static void Init()
    {
        m_Location = PlayerData.inst.playerCityData.cityLocation;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);     

        XInput.value = m_Location.X.ToString();
        YInput.value = m_Location.Y.ToString();
        KInput.value = m_Location.K.ToString();

        // In pit mode the kingdom field is left blank and the target kingdom becomes the kingdom
        // currently on the map.
        if (GameEngine.Instance.CurrentGameMode == global::GameEngine.GameMode.PitMode)
        {
            KInput.value = string.Empty;
            m_Location.K = CurrentK;
        }
    }

    public void OnCloseButtonPressed()
    {
        Close();
    }

    public void OnBackButtonPressed()
    {
        UIManager.inst.BackToPreDlg();
    }

    public void OnKInputChanged()
    {
        // Typing "abc" leaves K at 0 and typing 75 with 50 kingdoms gives 50. A 0 is shown as a
        // blank field and then replaced by the current kingdom.
        m_Location.K = 0;
        int.TryParse(KInput.value, out m_Location.K);
        m_Location.K = Math.Max(Math.Min(m_Location.K, PVPMapData.KingdomCount), 0);
        KInput.value = m_Location.K == 0 ? string.Empty : m_Location.K.ToString();

        if (m_Location.K == 0)
        {
            m_Location.K = CurrentK;
        }

        // The X and Y limits depend on whether K is a pit world, so both coordinates are clamped
        // again after K changes.
        OnXInputChanged();
        OnYInputChanged();
    }

    public void OnXInputChanged()
    {
        // Out-of-range values are clamped to 0..tiles-1, and a parse failure gives 0.
        int.TryParse(XInput.value, out m_Location.X);
        m_Location.X = Math.Max(Math.Min(m_Location.X, GetTilesPerKingdomX(m_Location.K) - 1), 0);
        XInput.value = m_Location.X.ToString();
    }

    public void OnYInputChanged()
    {
        int.TryParse(YInput.value, out m_Location.Y);
        m_Location.Y = Math.Max(Math.Min(m_Location.Y, GetTilesPerKingdomY(m_Location.K) - 1), 0);
        YInput.value = m_Location.Y.ToString();
    }

    public void OnGotoButtonPressed()
    {
        Close();

        if (string.IsNullOrEmpty(KInput.value))
        {
            m_Location.K = CurrentK;
        }

        // Ensures at least kingdom 1 is sent to the map.
        m_Location.K = Math.Max(m_Location.K, 1);

		PVPSystem.Instance.Map.GotoLocation(m_Location ,false);
    }

    private void Close()
    {
        UIManager.inst.CloseDlg();
    }

    public int CurrentK
    {
        get
        {
            return PVPSystem.Instance.Map.CurrentKXY.K;
        }
    }

    public int GetTilesPerKingdomX(int k)
    {
        if (MapUtils.IsPitWorld(k))
        {
            return (int) PitMapData.MapData.TilesPerKingdom.x;
        }
        return (int) PVPMapData.MapData.TilesPerKingdom.x;
    }

    public int GetTilesPerKingdomY(int k)
    {
        if (MapUtils.IsPitWorld(k))
        {
            return (int) PitMapData.MapData.TilesPerKingdom.y;
        }
        return (int) PVPMapData.MapData.TilesPerKingdom.y;
    }
}
