using System;
using System.Collections.Generic;
using DB;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Sits on the scene's "UIManager" object. Opens dialogs, popups and system blockers by prefab
    /// path, keeps the dialog stack (the top one is focused, the ones below hidden) and the popup
    /// stack (all shown, the top one focused), and hands out the scene's cameras, atlases and
    /// HUDs. The public HUD is made by Init when the game starts. The object also carries the
    /// builder of widget images, the toast queue and the hover detector that the UI reaches
    /// through it.
    /// </summary>
    [RequireComponent(typeof(BuilderFactory), typeof(ToastManager), typeof(FingerHoverDetector))]
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Paths of dialogs that callers open or look up by name.
        /// </summary>
        public static class DialogType
        {
            public const string IAPStoreDialog = "IAP/IAPStoreDialog";
        }

        public const string DIALOG_PREFAB_PATH = "Prefab/UI/Dialogs/";
        public const string POPUP_PREFAB_PATH = "Prefab/UI/Popups/";
        public const string BLOCKER_PREFAB_PATH = "Prefab/UI/SystemBlockers/";
        public const string PUBLIC_HUD_PREFAB_PATH = "Prefab/UI/HUD/PublicHUD";

        /// <summary>
        /// Panel depth of the first popup; each later popup starts above the one below it.
        /// </summary>
        const int POPUP_BASE_DEPTH = 100;

        static UIManager _inst;

        public static UIManager inst
        {
            get
            {
                if (_inst == null)
                {
                    _inst = FindObjectOfType<UIManager>();
                }
                return _inst;
            }
        }

        #region scene objects
        public UIRoot uiRoot;
        public Camera ui2DCamera;
        public Camera ui2DOverlayCamera;
        public Camera ui3DCamera;
        public CityCamera cityCamera;
        public TileCamera tileCamera;
        public UIAtlas atlasBasicGui;
        public UIAtlas atlasGUI_2;
        public SplashScreen splashScreen;
        public CloudScreen Cloud;
        public Toast toast;
        public TimerHUD timerHUD;
        public GameObject fullScreenGrey;
        /// <summary>
        /// Full-screen collider that swallows touches while shown.
        /// </summary>
        public GameObject manualBlocker;
        /// <summary>
        /// Dimmed panel kept one depth below the top popup.
        /// </summary>
        public UIPanel popupZBlock;
        public EquipmentSuitBenefitTip equipmentSuitBenefitTip;
        #endregion

        public event Action OnWindowClear;
        public event Action<bool> onPublicHudStateChange;
        public event Action<bool> onAllPopupClosed;
        public event Action<bool> onAllSystemBlockerClosed;

        private PublicHUD _publicHUD;
        private readonly List<Dialog> _dialogStack = new List<Dialog>();
        private readonly List<Popup> _popupStack = new List<Popup>();
        private readonly Dictionary<string, SystemBlocker> _blockers = new Dictionary<string, SystemBlocker>();
        private readonly PriorityPopupQueue _priorityPopupQueue = new PriorityPopupQueue();
        private int _nextPopupId;
        private int _popupZBlockDepth;
        private int _occlusionCount;
        private readonly List<Camera> _occludedCameras = new List<Camera>();

        protected virtual void Awake()
        {
            _inst = this;
        }

        protected virtual void OnDestroy()
        {
            if (_inst == this)
            {
                _inst = null;
            }
        }

        /// <summary>
        /// Called once the player's data is loaded: builds the public HUD under the 2D camera and
        /// lists the running marches' timers.
        /// </summary>
        public void Init()
        {
            if (_publicHUD == null)
            {
                GameObject prefab = AssetManager.Instance.HandyLoad(PUBLIC_HUD_PREFAB_PATH, typeof(GameObject)) as GameObject;
                if (prefab == null)
                {
                    D.error("UIManager: can not load {0}", PUBLIC_HUD_PREFAB_PATH);
                    return;
                }
                GameObject go = NGUITools.AddChild(ui2DCamera.gameObject, prefab);
                _publicHUD = go.GetComponent<PublicHUD>();
                _publicHUD.Focus();
                timerHUD.InitTimerHud();
                // The mini chat in the HUD is a Hud of its own, shown once with it: it shows its channel's last lines.
                go.GetComponentInChildren<ChatMiniDlg>().Focus();
            }
            UpdatePublicHUD();
        }

        /// <summary>
        /// Closes every window and drops the HUD; the game restarts after this.
        /// </summary>
        public void Dispose()
        {
            // The HUD goes first: closing the last dialog would show it again, its parts taking the
            // clock's ticks again after the restart dropped them.
            if (_publicHUD != null)
            {
                _publicHUD.Destroy();
                _publicHUD = null;
                timerHUD.Dispose();
            }
            CloseAllPopup(null);
            CloseDlg(null);
            foreach (var blocker in _blockers.Values)
            {
                if (blocker != null)
                {
                    blocker.Destroy();
                }
            }
            _blockers.Clear();
            HideManualBlocker();
            _occlusionCount = 0;
            _occludedCameras.Clear();
            OnWindowClear = null;
            onPublicHudStateChange = null;
            onAllPopupClosed = null;
            onAllSystemBlockerClosed = null;
        }

        public PublicHUD publicHUD
        {
            get { return _publicHUD; }
        }

        public PriorityPopupQueue priorityPopupQueue
        {
            get { return _priorityPopupQueue; }
        }

        #region dialogs

        public int dialogStackCount
        {
            get { return _dialogStack.Count; }
        }

        public bool IsDialogClear
        {
            get { return _dialogStack.Count == 0; }
        }

        /// <summary>
        /// Opens the dialog at Prefab/UI/Dialogs/dialogType on top of the stack. With hidePre the
        /// dialog below is hidden, else it only loses focus; focus gives the new dialog the focus;
        /// without pushStack the new dialog replaces the top one instead of going above it.
        /// </summary>
        public Dialog OpenDlg(string dialogType, UIControler.UIParameter orgParam = null, bool hidePre = true, bool focus = true, bool pushStack = true)
        {
            Dialog dlg = LoadControler<Dialog>(DIALOG_PREFAB_PATH + dialogType);
            if (dlg == null)
            {
                return null;
            }
            dlg.dialogType = dialogType;

            Dialog pre = TopDialog;
            if (pre != null)
            {
                if (!pushStack)
                {
                    _dialogStack.Remove(pre);
                    pre.Destroy(orgParam);
                }
                else if (hidePre)
                {
                    pre.Hide(orgParam);
                }
                else
                {
                    pre.LoseFocus(orgParam);
                }
            }

            // On the stack before it shows, so its back button sees the dialogs below it.
            _dialogStack.Add(dlg);
            if (focus)
            {
                dlg.Focus(orgParam);
            }
            else
            {
                dlg.Show(orgParam);
            }
            UpdatePublicHUD();
            return dlg;
        }

        /// <summary>
        /// Closes every dialog of the stack, the top one first.
        /// </summary>
        public void CloseDlg(UIControler.UIParameter orgParam = null)
        {
            if (_dialogStack.Count == 0)
            {
                return;
            }
            while (_dialogStack.Count > 0)
            {
                Dialog dlg = _dialogStack[_dialogStack.Count - 1];
                _dialogStack.RemoveAt(_dialogStack.Count - 1);
                if (dlg != null)
                {
                    dlg.Destroy(orgParam);
                }
            }
            OnDialogStackChanged();
        }

        /// <summary>
        /// Closes the top dialog and shows the one below it again.
        /// </summary>
        public void BackToPreDlg(UIControler.UIParameter closeParam = null, UIControler.UIParameter showParam = null)
        {
            Dialog top = TopDialog;
            if (top == null)
            {
                return;
            }
            _dialogStack.RemoveAt(_dialogStack.Count - 1);
            top.Destroy(closeParam);

            Dialog pre = TopDialog;
            if (pre != null)
            {
                pre.Focus(showParam);
            }
            OnDialogStackChanged();
        }

        public T GetDlg<T>(string dialogType) where T : Dialog
        {
            for (int i = _dialogStack.Count - 1; i >= 0; i--)
            {
                Dialog dlg = _dialogStack[i];
                if (dlg != null && dlg.dialogType == dialogType)
                {
                    return dlg as T;
                }
            }
            return null;
        }

        public bool IsDlgExist(string dialogType)
        {
            return GetDlg<Dialog>(dialogType) != null;
        }

        public bool IsTheCurrentDialog(string dialogType)
        {
            Dialog top = TopDialog;
            return top != null && top.dialogType == dialogType;
        }

        Dialog TopDialog
        {
            get { return _dialogStack.Count > 0 ? _dialogStack[_dialogStack.Count - 1] : null; }
        }

        void OnDialogStackChanged()
        {
            UpdatePublicHUD();
            if (_dialogStack.Count == 0 && OnWindowClear != null)
            {
                OnWindowClear();
            }
        }

        #endregion

        #region popups

        public int popupStackCount
        {
            get { return _popupStack.Count; }
        }

        public bool IsPopupClear
        {
            get { return _popupStack.Count == 0; }
        }

        /// <summary>
        /// Depth of the dimmed panel under the top popup.
        /// </summary>
        public int popupZBlockDepth
        {
            get { return _popupZBlockDepth; }
            set
            {
                _popupZBlockDepth = value;
                if (popupZBlock != null)
                {
                    popupZBlock.depth = value;
                }
            }
        }

        /// <summary>
        /// Opens the popup at Prefab/UI/Popups/popupType above every open popup and gives it the
        /// focus; the popups below stay shown.
        /// </summary>
        public Popup OpenPopup(string popupType, UIControler.UIParameter orgParam = null)
        {
            Popup popup = LoadControler<Popup>(POPUP_PREFAB_PATH + popupType);
            if (popup == null)
            {
                return null;
            }
            popup.popupType = popupType;
            popup.ID = ++_nextPopupId;

            Popup pre = TopPopup;
            int baseDepth = POPUP_BASE_DEPTH;
            if (pre != null)
            {
                baseDepth = Math.Max(pre.basePanelDepth, pre.maxPanelDepth) + 2;
                pre.LoseFocus(orgParam);
            }
            popup.ResetPanelDepth(baseDepth);
            // On the stack once open: a popup that closes itself as it opens (its hooks' state is
            // not yet set) is closed by its own check of the next frame, as it is then on the stack.
            popup.Focus(orgParam);
            _popupStack.Add(popup);
            UpdatePopupZBlock();
            return popup;
        }

        public void ClosePopup(int id, UIControler.UIParameter orgParam = null)
        {
            int index = _popupStack.FindIndex(p => p != null && p.ID == id);
            if (index < 0)
            {
                return;
            }
            Popup popup = _popupStack[index];
            bool wasTop = index == _popupStack.Count - 1;
            // Off the stack before its hooks run, so a close callback that opens another popup
            // finds the stack as it will be.
            _popupStack.RemoveAt(index);
            popup.Destroy(orgParam);
            if (wasTop && TopPopup != null)
            {
                TopPopup.Focus();
            }
            OnPopupStackChanged();
        }

        public void CloseTopPopup(UIControler.UIParameter orgParam = null)
        {
            Popup top = TopPopup;
            if (top != null)
            {
                ClosePopup(top.ID, orgParam);
            }
        }

        public void CloseAllPopup(UIControler.UIParameter orgParam = null)
        {
            if (_popupStack.Count == 0)
            {
                return;
            }
            while (_popupStack.Count > 0)
            {
                Popup popup = _popupStack[_popupStack.Count - 1];
                _popupStack.RemoveAt(_popupStack.Count - 1);
                if (popup != null)
                {
                    popup.Destroy(orgParam);
                }
            }
            OnPopupStackChanged();
        }

        public bool IsTopPopup(int id)
        {
            Popup top = TopPopup;
            return top != null && top.ID == id;
        }

        public bool IsPopupExist(string popupType)
        {
            return _popupStack.Exists(p => p != null && p.popupType == popupType);
        }

        public Popup GetPopup(int id)
        {
            return _popupStack.Find(p => p != null && p.ID == id);
        }

        /// <summary>
        /// The highest popup still shown other than exceptId.
        /// </summary>
        public Popup GetTopShownPopup(int exceptId)
        {
            for (int i = _popupStack.Count - 1; i >= 0; i--)
            {
                Popup p = _popupStack[i];
                if (p != null && p.ID != exceptId && p.gameObject.activeSelf)
                {
                    return p;
                }
            }
            return null;
        }

        Popup TopPopup
        {
            get { return _popupStack.Count > 0 ? _popupStack[_popupStack.Count - 1] : null; }
        }

        void UpdatePopupZBlock()
        {
            Popup top = TopPopup;
            if (popupZBlock != null)
            {
                popupZBlock.gameObject.SetActive(top != null);
            }
            if (top != null)
            {
                popupZBlockDepth = top.basePanelDepth - 1;
            }
        }

        void OnPopupStackChanged()
        {
            UpdatePopupZBlock();
            if (_popupStack.Count == 0)
            {
                if (onAllPopupClosed != null)
                {
                    onAllPopupClosed(true);
                }
                if (OnWindowClear != null)
                {
                    OnWindowClear();
                }
            }
        }

        /// <summary>
        /// Asks the player to choose. The first label goes on the left (yes) and the centre (ok)
        /// buttons, the second on the right one. confirm answers the left button, or the centre one
        /// when it is the only button; other answers the right one; close the close button. (The
        /// box runs noHandler_left for its left button and yesOrOkHandler_right for the others.)
        /// </summary>
        public void ShowConfirmationBox(string title, string message, string yesOrOkLabel, string noLabel = null, ChooseConfirmationBox.ButtonState buttonState = ChooseConfirmationBox.ButtonState.OK_CENTER, Action confirm = null, Action other = null, Action close = null)
        {
            bool centreOnly = (buttonState & (ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT)) == 0;
            ChooseConfirmationBox.Parameter param = new ChooseConfirmationBox.Parameter();
            param.title = title;
            param.message = message;
            param.yesOrOklabel_left = yesOrOkLabel;
            param.nolabel_right = noLabel;
            param.buttonState = buttonState;
            param.noHandler_left = confirm;
            param.yesOrOkHandler_right = centreOnly ? confirm : other;
            param.closeHandler = close;
            OpenPopup("ChooseConfirmationBox", param);
        }

        #endregion

        #region system blockers

        /// <summary>
        /// True while any system blocker is shown.
        /// </summary>
        public bool HasSystemBlocker
        {
            get
            {
                foreach (var blocker in _blockers.Values)
                {
                    if (blocker != null && blocker._state.currentState >= UIControler.States.STATES_DISPALYED)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Shows the blocker at Prefab/UI/SystemBlockers/blockerType over everything, made on first
        /// use and kept; showing it again refreshes it with the new parameter.
        /// </summary>
        public void ShowSystemBlocker(string blockerType, UIControler.UIParameter orgParam = null)
        {
            SystemBlocker blocker;
            if (!_blockers.TryGetValue(blockerType, out blocker) || blocker == null)
            {
                blocker = LoadControler<SystemBlocker>(BLOCKER_PREFAB_PATH + blockerType, ui2DOverlayCamera);
                if (blocker == null)
                {
                    return;
                }
                _blockers[blockerType] = blocker;
            }
            else if (blocker._state.currentState >= UIControler.States.STATES_DISPALYED)
            {
                blocker.Hide(orgParam);
            }
            blocker.Focus(orgParam);
        }

        public void HideSystemBlocker(string blockerType, UIControler.UIParameter orgParam = null)
        {
            SystemBlocker blocker;
            if (!_blockers.TryGetValue(blockerType, out blocker) || blocker == null)
            {
                return;
            }
            if (blocker._state.currentState < UIControler.States.STATES_DISPALYED)
            {
                return;
            }
            blocker.Hide(orgParam);
            if (!HasSystemBlocker && onAllSystemBlockerClosed != null)
            {
                onAllSystemBlockerClosed(true);
            }
        }

        /// <summary>
        /// The blocker's object once it has been shown, else null.
        /// </summary>
        public GameObject GetBlocker(string blockerType)
        {
            SystemBlocker blocker;
            if (_blockers.TryGetValue(blockerType, out blocker) && blocker != null)
            {
                return blocker.gameObject;
            }
            return null;
        }

        /// <summary>
        /// The network error box, its buttons and answers laid out as ShowConfirmationBox lays them.
        /// </summary>
        public void ShowNetErrorBox(string title, string message, string yesOrOkLabel, string noLabel, NetErrorBlocker.ButtonState buttonState, Action confirm, Action other, Action close)
        {
            bool centreOnly = (buttonState & (NetErrorBlocker.ButtonState.YES_LEFT | NetErrorBlocker.ButtonState.NO_RIGHT)) == 0;
            NetErrorBlocker.Parameter param = new NetErrorBlocker.Parameter();
            param.title = title;
            param.message = message;
            param.yesOrOklabel_left = yesOrOkLabel;
            param.nolabel_right = noLabel;
            param.buttonState = buttonState;
            param.noHandler_left = confirm;
            param.yesOrOkHandler_right = centreOnly ? confirm : other;
            param.closeHandler = close;
            ShowSystemBlocker("NetErrorBlocker", param);
        }

        public void HideNetErrorBox()
        {
            HideSystemBlocker("NetErrorBlocker");
        }

        public void ShowManualBlocker()
        {
            if (manualBlocker != null)
            {
                manualBlocker.SetActive(true);
            }
        }

        public void HideManualBlocker()
        {
            if (manualBlocker != null)
            {
                manualBlocker.SetActive(false);
            }
        }

        #endregion

        #region HUD, toasts and scene UI

        /// <summary>
        /// The public HUD shows while no dialog is open.
        /// </summary>
        void UpdatePublicHUD()
        {
            if (_publicHUD == null)
            {
                return;
            }
            bool show = _dialogStack.Count == 0;
            if (show == _publicHUD.IsShow)
            {
                return;
            }
            if (show)
            {
                _publicHUD.Focus();
            }
            else
            {
                _publicHUD.Hide();
            }
            if (onPublicHudStateChange != null)
            {
                onPublicHudStateChange(show);
            }
        }

        /// <summary>
        /// A full-screen window counts itself in while shown; the scene cameras stop drawing while
        /// anything covers them.
        /// </summary>
        public void SetOcclusion(bool occlude)
        {
            if (occlude)
            {
                _occlusionCount++;
                if (_occlusionCount == 1)
                {
                    OccludeCamera(cityCamera != null ? cityCamera.GetComponent<Camera>() : null);
                    OccludeCamera(tileCamera != null ? tileCamera.GetComponent<Camera>() : null);
                }
            }
            else if (_occlusionCount > 0)
            {
                _occlusionCount--;
                if (_occlusionCount == 0)
                {
                    for (int i = 0; i < _occludedCameras.Count; i++)
                    {
                        if (_occludedCameras[i] != null)
                        {
                            _occludedCameras[i].enabled = true;
                        }
                    }
                    _occludedCameras.Clear();
                }
            }
        }

        void OccludeCamera(Camera camera)
        {
            if (camera != null && camera.enabled)
            {
                camera.enabled = false;
                _occludedCameras.Add(camera);
            }
        }

        public void ShowBasicToast(string identifier)
        {
            ToastManager.Instance.AddBasicToast(identifier);
        }

        public void ShowEquipmentSuitBenefitChangeTip(List<Benefits.BenefitValuePair> allAddedBenefit, List<Benefits.BenefitValuePair> allRemovedBenefit, ConfigEquipmentSuitEnhanceInfo addEquipmentSuitEnhance, ConfigEquipmentSuitEnhanceInfo delEquipmentSuitEnhance)
        {
            equipmentSuitBenefitTip.Play(allRemovedBenefit, allAddedBenefit, addEquipmentSuitEnhance, delEquipmentSuitEnhance);
        }

        public void ShowTimerHud()
        {
            timerHUD.Display = true;
        }

        public void HideTimerHud()
        {
            timerHUD.Display = false;
        }

        public void EnableUI2DTouchAndMouse()
        {
            SetUI2DInput(true);
        }

        public void DisableUI2DTouchAndMouse()
        {
            SetUI2DInput(false);
        }

        void SetUI2DInput(bool enable)
        {
            // The 2D camera's event system takes no touch or click while switched off.
            UICamera uiCamera = ui2DCamera.GetComponent<UICamera>();
            if (uiCamera != null)
            {
                uiCamera.enabled = enable;
            }
        }

        public void OpenKingdomTouchCircle(Transform parent)
        {
            KingdomTouchCircle.Instance.Open(parent);
        }

        public void CloseKingdomTouchCircle()
        {
            if (KingdomTouchCircle.IsAvailable)
            {
                KingdomTouchCircle.Instance.Close();
            }
        }

        /// <summary>
        /// Opens the circle of a march on the kingdom map, at parent or else at the march's troop
        /// view; the player's own marches also get recall, and speed-up while encamped or gathering.
        /// </summary>
        public void OpenKingdomArmyCircle(long marchId, Transform parent = null)
        {
            MarchData marchData = DBManager.inst.DB_March.Get(marchId);
            if (marchData == null)
            {
                return;
            }
            if (parent == null)
            {
                March.March march;
                if (GameEngine.Instance.marchSystem.marches.TryGetValue(marchId, out march) && march.troopsView != null)
                {
                    parent = march.troopsView._circleBtnParent;
                }
            }
            if (parent == null)
            {
                return;
            }

            CloseKingdomTouchCircle();
            KingdomCirclePara para = KingdomTouchCircle.Instance.Para;
            para.mode = CircleMode.Troop;
            para.marchData = marchData;
            para.tList.Clear();
            Dictionary<string, CityCircleBtnPara> pair = KingdomCircleBtnCollection.Instance.CircleBtnPair;
            // The buttons look as the collection's and act on this march: its detail, recall and speed-up.
            para.tList.Add(ArmyCircleBtn(pair["troopdetail"], () => OpenPopup("MarchDetailPopUp", new MarchDetailPopUp.Parameter { marchId = marchId })));
            if (marchData.ownerUid == PlayerData.inst.uid)
            {
                para.tList.Add(ArmyCircleBtn(pair["troopcallback"], () => GameEngine.Instance.marchSystem.Recall(marchId)));
                // Speed-up as the march list offers it: for an encamped or gathering march.
                if ((marchData.state & (MarchData.MarchState.encamped | MarchData.MarchState.gathering)) > 0)
                {
                    para.tList.Add(ArmyCircleBtn(pair["troopspeedup"], () => OpenPopup("MarchSpeedUpPopup", new MarchSpeedUpPopup.Parameter { marchData = DBManager.inst.DB_March.Get(marchId) })));
                }
            }
            KingdomTouchCircle.Instance.Open(parent);
        }

        static CityCircleBtnPara ArmyCircleBtn(CityCircleBtnPara look, EventDelegate.Callback act)
        {
            return new CityCircleBtnPara(look.at, look.spritename, look.titleid, new EventDelegate(act), look.isActive, look.warnTextId);
        }

        public void CloseCityTouchCircle()
        {
            if (CityTouchCircle.IsAvailable)
            {
                CityTouchCircle.Instance.Close();
            }
        }

        /// <summary>
        /// The device's back key: closes the top popup, else steps the top dialog back. False when
        /// nothing was open to go back from.
        /// </summary>
        public bool OnEscapeHandler()
        {
            if (HasSystemBlocker)
            {
                return true;
            }
            if (TopPopup != null)
            {
                CloseTopPopup();
                return true;
            }
            if (TopDialog != null)
            {
                TopDialog.OnBackKeyPress();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The graphics device was lost (the app went to the background): toasts and tips that
        /// were mid-animation are dropped.
        /// </summary>
        public void OnLostDevice()
        {
            if (toast != null)
            {
                toast.Hide();
            }
            Utils.StopShowItemTip();
        }

        #endregion

        #region loading

        /// <summary>
        /// Instantiates the prefab under the 2D camera (or parent) and returns its controller.
        /// </summary>
        T LoadControler<T>(string prefabPath, Camera parent = null) where T : UIControler
        {
            GameObject prefab = AssetManager.Instance.HandyLoad(prefabPath, typeof(GameObject)) as GameObject;
            if (prefab == null)
            {
                D.error("UIManager: can not load {0}", prefabPath);
                return null;
            }
            GameObject go = NGUITools.AddChild((parent != null ? parent : ui2DCamera).gameObject, prefab);
            T controler = go.GetComponent<T>();
            if (controler == null)
            {
                D.error("UIManager: {0} holds no {1}", prefabPath, typeof(T).Name);
                Destroy(go);
            }
            return controler;
        }

        #endregion
    }
}
