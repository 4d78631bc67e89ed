/*
 * One recipient row whose toggle adds or removes its name in a list shared with the other rows and
 * the popup; SetData turns the toggle on when the name is already in it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MailSelectionRenderer : MonoBehaviour
{
    public UITexture m_PlayerIcon;
    public UILabel m_PlayerName;
    public UIToggle m_Toggle;
    private string m_Target;
    private List<string> m_Selection;

    public void SetData(string playerIcon, string customIcon, string playerName, string target, List<string> selection)
    {
        m_Target = target;
        m_Selection = selection;
        CustomIconLoader.Instance.requestCustomIcon(m_PlayerIcon, playerIcon, customIcon);
        m_PlayerName.text = playerName;
        m_Toggle.Set(selection.Contains(target));
    }

    public void OnToggleChanged()
    {
        if (m_Toggle.value)
        {
            // Checked first so the shared list holds each name once.
            if (!m_Selection.Contains(m_Target))
            {
                m_Selection.Add(m_Target);
            }
        }
        else
        {
            m_Selection.Remove(m_Target);
        }
    }
}
