/*
 * A popup that lays a native web view over the rectangle of webArea and loads the address passed
 * in a WebviewPopupParam. OnShow adds a WebViewObject component, fits its margins to webArea's
 * screen rectangle, and keeps the view hidden with a loading tip showing. The tip is hidden on the
 * first load or on an error, and only a load makes the view visible. OnHide destroys the
 * component, and Start wires the close, back, forward and refresh buttons once.
 */
using UnityEngine;
using System;

/// <summary>
/// Carries the address to open and is read-only after construction.
/// </summary>
public class WebviewPopupParam : UI.Popup.PopupParameter
{
    private string url;
    public WebviewPopupParam (string openURL)
    {
        this.url = openURL;
    }

    public string URL
    {
        get {
            return this.url;
        }
    }
}

public class WebviewPopup : UI.Popup
{
    private WebViewObject webviewInst;
    public UIButton close;
    public UIButton back;
    public UIButton forward;
    public UIButton refresh;
    public UILabel loadingtips;
    /// <summary>
    /// The web view stays hidden while this is false, and OnLoaded sets it on the first load.
    /// </summary>
    bool visiable = false;
    bool loading = false;
    public UIWidget webArea;

    // Use this for initialization
    void Start()
    {
        EventDelegate.Add(close.onClick, delegate
        {
            UI.UIManager.inst.CloseTopPopup();
        });

        EventDelegate.Add(back.onClick, delegate
        {
            if(this.webviewInst&&this.webviewInst.CanGoBack()){
                this.webviewInst.GoBack();
            }
        });

        EventDelegate.Add(forward.onClick, delegate
        {
            if(this.webviewInst&&this.webviewInst.CanGoForward()){
                this.webviewInst.GoForward();
            }
        });

        EventDelegate.Add(refresh.onClick, delegate
        {
            if(this.webviewInst&&this.webviewInst.CanGoBack()){
                this.webviewInst.GoBack();
            }
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void OnShow(UI.UIControler.UIParameter orgParam) {
        base.OnShow(orgParam);

        // Created on each show and destroyed in OnHide, so each opening gets a fresh web view.
        this.webviewInst = gameObject.AddComponent<WebViewObject>();
        this.webviewInst.Init(OnCallFromJS,
        false,
        "Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53",
        OnError,
        OnLoaded
        ,true
        );

        // Margins are offsets from each screen edge, taken from the bottom-left (index 0) and
        // top-right (index 2) corners in screen pixels, whose origin is the bottom-left. On a
        // 1080x1920 screen, corners at (100,200) and (980,1700) give left 100, top 220, right 100
        // and bottom 200.
        Vector3[] corners = this.webArea.worldCorners;

        Vector3 worldCorners1 = UICamera.current.cachedCamera.WorldToScreenPoint(corners[0]);
        Vector3 worldCorners2 = UICamera.current.cachedCamera.WorldToScreenPoint(corners[2]);

        this.webviewInst.SetMargins((int)worldCorners1.x, (int)(Screen.height - worldCorners2.y),
            (int)(Screen.width - worldCorners2.x), (int)worldCorners1.y);

        this.webviewInst.SetVisibility(this.visiable);

        // Expects a WebviewPopupParam, as WebviewSystem.Start passes.
        WebviewPopupParam webParam = orgParam as WebviewPopupParam;
        this.LoadURL(webParam.URL);
    }

    void DestroyWebview(){
        GameObject.Destroy(this.webviewInst);
        this.webviewInst = null;
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam){
        base.OnHide(orgParam);
        DestroyWebview();
    }

    private void OnCallFromJS(string command){
        Debug.Log(string.Format("CallFromJS[{0}]", command));
    }

    private void OnError(string errorString){
        Debug.Log(string.Format("CallOnError[{0}]", errorString));
        // An error also hides the loading tip, but the view stays hidden because only OnLoaded
        // makes it visible.
        OnLoadResult();
    }

    private void OnLoaded(string loadInfo){
        if(!visiable){
            this.visiable = true;
            this.webviewInst.SetVisibility(this.visiable);
            OnLoadResult();
        }

        Debug.Log(string.Format("CallOnLoaded[{0}]", loadInfo));
    }

    private void LoadURL(string url)
    {
        loading = true;
        loadingtips.gameObject.SetActive(true);
        this.webviewInst.LoadURL(url);
    }

    private void OnLoadResult(){
        loading = false;
        loadingtips.gameObject.SetActive(false);
    }
}
