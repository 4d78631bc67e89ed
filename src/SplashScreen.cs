/*
 * Drives a loading screen: a progress bar that eases toward the highest reported progress, a glow
 * effect that follows the bar, rotating localized tips, background music, a start button and an
 * announcement panel. Show and Hide bracket a loading phase. Show subscribes to the
 * announcement-ready event and starts the music and tips; Hide stops the music, resets progress,
 * unsubscribes and fires onSplashScreenHide. Progress comes from SetValue or from an
 * AsyncOperation passed to AsyncProgress, and Update reads both each frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplashScreen : MonoBehaviour {
    public UISlider progressBar;
    public UILabel progressMessage;
    public UIAnchor logoAnchor;

    private float refreshTime = 5.0f;
    private float currentTime;

    public UITexture bgStretch;
    public UITexture moviePlayer;
    public UIStretch moviewStretch;

    public UILabel tip;

    private Vector3 orign = new Vector3(0, 0, 0);
    public AudioSource bgMusic;

    public UILabel version;
    private AsyncOperation _operation;

    public GameObject loadingEffect;
    private float durationTime = 1.0f;

    private float _baseValue;
    private float _targetValue;

    private string annoucement;
    public UIButton startGameBtn;
    public System.Action onStartGameClickedCallback;
    public UILabel annoucementContent;
    public UILabel buttonDes;
    public UIButton helpBtn;

    public GameObject loadingAnnouncement;
    public UIScrollView scrollView;

    private string tip_pre = "loading_tip_";
    private string tip_joke = "loading_quote_";
    private int TIP_MAX_SIZE = 25;
    private int TIP_JOKE_SIZE = 25;
    private List<string> passTips = new List<string>();

    private float elapseTime = 0f;
    private int type = 0;


    /// <summary>
    /// Both the logo anchor and the movie stretch need the UI camera before they can position
    /// anything; the bar starts empty, and the tip and start button start hidden.
    /// </summary>
    private void Start() {
        logoAnchor.uiCamera = UI.UIManager.inst.ui2DCamera;
        moviewStretch.uiCamera = UI.UIManager.inst.ui2DCamera;
        progressBar.value = 0.0f;
        SplashDataConfig.Init();
        NGUITools.SetActive(tip.gameObject, false);
        NGUITools.SetActive(startGameBtn.gameObject, false);
    }

    public void ShowStartGameBtn() {
        TorlaZoSdkManager.Log("ShowStartGameBtn");
        NGUITools.SetActive(startGameBtn.gameObject, true);
    }

    public void HideStartGameBtn() {
        TorlaZoSdkManager.Log("HideStartGameBtn");
        NGUITools.SetActive(startGameBtn.gameObject, false);
    }

    public void OnHelpBtnClicked() {
        AccountManager.Instance.ShowFASQs();
    }

    public void OnStartGameClicked() {
        if (onStartGameClickedCallback != null) {
            onStartGameClickedCallback();
        }
    }

    public void ShowBg() {
        bgStretch.gameObject.SetActive(true);
        moviePlayer.gameObject.SetActive(false);

        // With music off, the game BGM is not stopped and the splash music is not played; HideBg
        // likewise skips stopping it.
        if (!SettingManager.Instance.IsMusicOff) {
            AudioManager.Instance.StopCurrentBGM();
            bgMusic.Play();
        }
    }

    private bool isStopRefreshTip = false;

    /// <summary>
    /// The panel is shown only when announcement text exists, and the scroll view is reset so new
    /// content starts at the top.
    /// </summary>
    void ShowAnnouncement() {
        if (null != loadingAnnouncement) {
            if (!string.IsNullOrEmpty(annoucement)) {
                loadingAnnouncement.SetActive(true);
                annoucementContent.text = Utils.XLAT(annoucement);
                buttonDes.text = Utils.XLAT("account_contact_support_button");
                scrollView.ResetPosition();
            }
            else {
                loadingAnnouncement.SetActive(false);
            }
        }
    }

    public void HideBg() {
        if (!SettingManager.Instance.IsMusicOff) {
            bgMusic.Stop();
        }
    }

    public void SetVersion() {
        version.text = "V " + NativeManager.inst.AppMajorVersion + CustomDefine.GetVersionFlag() + CustomDefine.GetSDKFlag();
    }
    private void Update() {
        loadingEffect.SetActive(progressBar.value > 0.0f);

        // The target only grows: a lower operation progress or a smaller SetValue never moves the
        // bar back.
        if (_operation != null && !_operation.isDone) {
            if (_targetValue < _operation.progress)
                _targetValue = _operation.progress;
        }

        elapseTime += Time.deltaTime;
        // The lerp factor is elapseTime, which climbs from 0 to durationTime and then resets. The
        // bar therefore eases toward the target in repeating one-second sweeps and lands on it
        // whenever elapseTime reaches 1.
        progressBar.value = Mathf.Lerp(progressBar.value, _targetValue, elapseTime);

        Vector3 pos = loadingEffect.transform.localPosition;
        // The effect's x tracks the bar as 1278 times the value plus 70. For example, a value of
        // 0.5 places it at 639 + 70 = 709.
        pos.x = orign.x + 1278 * progressBar.value + 70;
        loadingEffect.transform.localPosition = pos;

        if (elapseTime > durationTime) {
            elapseTime = 0;
        }

        // Needs the bar value to equal 1 exactly; once isStopRefreshTip is set, this check no
        // longer fires.
        if(progressBar.value == 1f && !isStopRefreshTip) {
            FinishProgress();
        }
    }

    void RefreshTip() {
        tip.text = GetNextTip();
    }
    void UpdateCoutine(int time) {
        // Counts calls and refreshes the tip on every fifth call, since refreshTime is 5.
        currentTime ++;
        if( (currentTime % refreshTime) == 0){
            RefreshTip();
            currentTime = 0;
        }
    }

    string GetNextTip() {
        // Flips between the two key prefixes on each call, so tips and quotes take turns.
        type = type == 1 ? 0 : 1;
        string prefix = tip_pre;
        int max = TIP_MAX_SIZE;
        if (type == 1) {
            prefix = tip_joke;
            max = TIP_JOKE_SIZE;
        }

        if (passTips.Count == (TIP_MAX_SIZE + TIP_JOKE_SIZE)) {
            passTips.Clear();
        }

        // Integer Random.Range excludes its upper bound, so with both sizes at 25 the key suffix
        // is 1 to 24.
        int randomNumber = Random.Range(1, max);
        string tip = prefix + randomNumber;
        tip = I2.Loc.ScriptLocalization.Get(tip, true);

        return tip;
    }

    public void AsyncProgress(AsyncOperation inOperation, float inBaseValue, string inMessage) {

        // A null operation is ignored entirely, so the screen is not shown and no message is set.
        if (inOperation == null)
            return;

        Show();

        _operation = inOperation;

        progressMessage.text = inMessage;
    }

    public void FinishProgress() {
        isStopRefreshTip = true;
    }

    public bool showing { get; set; }

    bool isAdd = false;
    public void Show() {
        if (showing) {
            return;
        }

        showing = true;

        // isAdd pairs with Hide, which unsubscribes and clears it, so the handler is attached at
        // most once per Show and Hide cycle.
        if (!isAdd) {
            isAdd = true;
            AddEventHandler();
        }

        gameObject.SetActive(true);

        ShowBg();
        RefreshTip();
    }

    private void RemoveEventHandler() {
        GameLoadingAnnouncementPayload.Instance.AnnoucementContentReady -= OnAnnoucementContentReady;
    }

    private void AddEventHandler() {
        GameLoadingAnnouncementPayload.Instance.AnnoucementContentReady += OnAnnoucementContentReady;
    }

    private void OnAnnoucementContentReady() {
        annoucement = GameLoadingAnnouncementPayload.Instance.AnnouncementContent;
        ShowAnnouncement();
    }

    void OnGameModeStarted( bool clear ) {
        if( clear ) {
            Clear();
        }
    }

    /// <summary>
    /// Resets both the target and the displayed value, so the next phase starts from an empty bar
    /// and a fresh easing sweep.
    /// </summary>
    public void Clear() {
        _targetValue = 0.0f;
        _baseValue = 0.0f;
        progressBar.value = 0.0f;
        elapseTime = 0f;
    }

    public System.Action onSplashScreenHide;
    public void Hide() {
        showing = false;
        HideBg();
        Clear();
        gameObject.SetActive(false);
        RemoveEventHandler();
        isAdd = false;
        annoucement = null;
        if (onSplashScreenHide != null)
            onSplashScreenHide();
    }

    public void SetMessage(string text) {

        if (progressMessage != null) {
            // In a Lite reload the caller's text is replaced by a fixed localized sync
            // message.
            if (GameEngine.ReloadMode != GameEngine.LoadMode.Lite) {
                progressMessage.text = text;
            }
            else {
                progressMessage.text = I2.Loc.ScriptLocalization.Get("load_internal_sync_data_tip", true);
            }
        }
    }


    public void SetValue(float progress) {
        if (_targetValue < progress)
            _targetValue = progress;
    }
}
