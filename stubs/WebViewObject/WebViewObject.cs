// Stand-in for unity-webview's WebViewObject: a web view that shows nothing. It keeps what the caller set
// (margins, visibility) and the pages it was sent to (with back and forward), logs each call, and reports each
// page as loaded through the callback given to Init.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    private Action<string> onLoaded;
    private readonly List<string> history = new List<string>();
    private int current = -1;

    public bool visibility { get; private set; }
    public int marginLeft { get; private set; }
    public int marginTop { get; private set; }
    public int marginRight { get; private set; }
    public int marginBottom { get; private set; }
    public string url { get { return current >= 0 ? history[current] : null; } }

    public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false)
    {
        onLoaded = ld;
        Debug.Log("WebViewObject.Init: ua=" + ua);
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        marginLeft = left;
        marginTop = top;
        marginRight = right;
        marginBottom = bottom;
        Debug.Log(string.Format("WebViewObject.SetMargins: {0} {1} {2} {3}", left, top, right, bottom));
    }

    public void SetVisibility(bool v)
    {
        visibility = v;
        Debug.Log("WebViewObject.SetVisibility: " + v);
    }

    public void LoadURL(string url)
    {
        if (string.IsNullOrEmpty(url))
            return;
        history.RemoveRange(current + 1, history.Count - current - 1);
        history.Add(url);
        current = history.Count - 1;
        Navigated();
    }

    public bool CanGoBack()
    {
        return current > 0;
    }

    public bool CanGoForward()
    {
        return current < history.Count - 1;
    }

    public void GoBack()
    {
        if (!CanGoBack())
            return;
        current--;
        Navigated();
    }

    public void GoForward()
    {
        if (!CanGoForward())
            return;
        current++;
        Navigated();
    }

    private void Navigated()
    {
        Debug.Log("WebViewObject.LoadURL: " + url);
        if (onLoaded != null)
            onLoaded(url);
    }
}
