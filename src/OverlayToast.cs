/*
 * Shows queued toast messages one at a time. Show enqueues an item. Update starts the AnimateIn
 * coroutine whenever none is running and the game is not in loading mode. The coroutine clears
 * m_Item and m_Coroutine at its end, so the next item can start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OverlayToast : MonoBehaviour
{
    public UISprite m_Background;
    public UILabel m_Content;
    public int m_BackgroundWidth = 2730;

    private class ToastItem 
    {
        public string content;
        public float duration;
        public Action onclose;
    }

    private IEnumerator m_Coroutine = null;
    private Queue<ToastItem> m_Queue = new Queue<ToastItem>();
    private ToastItem m_Item = null;

    void Start()
    {
        m_Background.gameObject.SetActive(false);
    }

    public void Show(string content, Action onclose = null, float duration = 4f, bool clear = false)
    {
        // Clearing drops all pending toasts and stops the one on screen, but still runs its close
        // callback before the new toast is queued.
        if (clear)
        {
            m_Queue.Clear();
            if (m_Coroutine != null)
            {
                StopCoroutine(m_Coroutine);
                m_Coroutine = null;
            }
            if (m_Item != null && m_Item.onclose != null)
            {
                m_Item.onclose();
            }
            m_Item = null;
        }

        ToastItem item = new ToastItem();
        item.content = content;
        item.duration = duration;
        item.onclose = onclose;

        m_Queue.Enqueue(item);
    }

    void Update()
    {
        if (m_Coroutine == null && m_Queue.Count > 0 && GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.LoadingMode)
        {
            m_Item = m_Queue.Dequeue();
            StartCoroutine(m_Coroutine = AnimateIn());
        }
    }

    IEnumerator AnimateIn()
    {
        m_Background.gameObject.SetActive(true);
        m_Content.text = m_Item.content;
        m_Content.alpha = 0f;

        // t grows by three times the frame time, so each phase lasts about a third of a second.
        // With duration 4, a toast takes roughly 5 s in total.
        for (float t = 0; t < 1; t += Time.deltaTime * 3)
        {
            m_Background.alpha = Mathf.Lerp(0f, 1, t);
            m_Background.width = (int)Mathf.Lerp(0f, m_BackgroundWidth, t);
            yield return null;
        }
        m_Background.alpha = 1;
        m_Background.width = m_BackgroundWidth;

        for (float t = 0; t < 1; t += Time.deltaTime * 3)
        {
            m_Content.alpha = Mathf.Lerp(0f, 1, t);
            yield return null;
        }
        m_Background.alpha = 1;
        m_Content.alpha = 1;

        yield return new WaitForSeconds(m_Item.duration);

        for (float t = 0; t < 1; t += Time.deltaTime * 3)
        {
            m_Background.alpha = Mathf.Lerp(1, 0, t);
            yield return null;
        }
        m_Background.gameObject.SetActive(false);
        if (m_Item.onclose != null)
        {
            m_Item.onclose();
        }
        // Resetting both fields lets Update dequeue the next toast on a later frame.
        m_Item = null;
        m_Coroutine = null;
    }
}
