/*
 * Keeps opened popups in a list sorted by descending priority and shows only the head, hiding
 * lower ones until those above close. Each queued popup's onPriorityClose points to OnClose, and
 * both paths put popupZBlockDepth one below the head's base panel depth.
 */
using System.Collections.Generic;

namespace UI
{

    public class PriorityPopupQueue
    {
        private class Record
        {
            public int Priority;
            public Popup Popup;
        }

        private List<Record> m_Queue = new List<Record>();

        public void OpenPopup(string popupType, Popup.PopupParameter param, int priority)
        {
            int index = 0;
            for(; index < m_Queue.Count; index++)
            {
                var record = m_Queue[index];
                // Stops at the first record not higher than the new one, so ties go in front: with
                // priorities 5 and 3 queued, a new 3 lands at index 1, ahead of the old 3.
                if (priority >= record.Priority)
                    break;
            }

            Record rec = new Record();
            rec.Priority = priority;
            rec.Popup = UIManager.inst.OpenPopup(popupType, param);
            // If opening failed nothing is queued, yet the current head is still re-shown below.
            if(rec.Popup)
            {
                if (index == 0 && m_Queue.Count > 0)
                {
                    m_Queue[0].Popup.gameObject.SetActive(false);
                }
                rec.Popup.onPriorityClose = OnClose;
                rec.Popup.gameObject.SetActive(index == 0);
                m_Queue.Insert(index, rec);
            }

            if(m_Queue.Count > 0)
            {
                m_Queue[0].Popup.gameObject.SetActive(true);
                UIManager.inst.popupZBlockDepth = m_Queue[0].Popup.basePanelDepth - 1;
            }
        }

        void OnClose(Popup popup)
        {
            for(int i = 0; i < m_Queue.Count; i++)
            {
                if(object.ReferenceEquals(m_Queue[i].Popup, popup))
                {
                    popup.onPriorityClose = null;
                    m_Queue.RemoveAt(i);
                    break;
                }
            }  
            
            if (m_Queue.Count > 0)
            {
                m_Queue[0].Popup.gameObject.SetActive(true);
                UIManager.inst.popupZBlockDepth = m_Queue[0].Popup.basePanelDepth - 1;
            }
        }
    }
}
