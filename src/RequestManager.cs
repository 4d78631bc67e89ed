/*
 * A single MonoBehaviour instance sends game server calls in two ways. SendLoader posts a
 * class/method pair directly to LoaderManager; it tracks preload actions in a cache and starts
 * listed backend actions one after another. SendRequest wraps an action in a "call:commit"
 * envelope and queues it, starting one when LoaderManager permits and raising full-screen blockers
 * through a RequestAssistant. Every response returns through OnCallback, which notifies observers,
 * decodes and classifies the reply by its "ok" code in OnResult, then sends deferred or queued
 * work. Awake must run first, since Init creates the queues and assistant that everything else
 * uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

[ExecuteInEditMode]
public class RequestManager : MonoBehaviour
{
    #region member

    /// <summary>
    /// Queue length at which SendRequest adds an extra full-screen block. OnRequestFinished lifts
    /// it once the queue is shorter again.
    /// </summary>
    private const int MAX_REQUESGT = 3;
    /// <summary>
    /// Timeout given to every loader, and to a request whose popped info has no positive timeout.
    /// </summary>
    public const int MAX_TIME_OUT = 5;

    /// <summary>
    /// Divisor for server errno values in HandleException0, so the last decimal digit selects the
    /// handling. For example, errno 4501 gives 1 and shows no popup, and 4500 gives 0.
    /// </summary>
    public const int EXCEPTION_0_MAX_COUNT = 10;
    public const int EXCEPTION_0_DEFAULT = 0;
    public const int EXCEPTION_0_WITHOUT_POPUP = 1;

    /// <summary>
    /// Set by the first Awake and cleared by OnDestroy; a second instance only logs an error and is
    /// never initialized.
    /// </summary>
    public static RequestManager inst;

    int _counter = 0;
    /// <summary>
    /// While set, ShowRetry and ShowError return without showing anything; RestartGame(string) sets
    /// it and Dispose clears it.
    /// </summary>
    bool _isRestart;
    /// <summary>
    /// Requests waiting for LoaderManager; SendRequest fills it, and one is dequeued per
    /// SendRequest() call or finished request.
    /// </summary>
    Queue<LoaderBatch> requestQueue;
    /// <summary>
    /// Waiting backend batches keyed by action, kept in step with _backendLoaderList so OnCallback
    /// can start the next stored batch.
    /// </summary>
    Dictionary<string, LoaderBatch> backendLoaderDict;

    /// <summary>
    /// Per-action handlers that CheckObserver calls with the action and whether response data
    /// arrived. A list is created on the first AddObserver and removed when it becomes empty.
    /// </summary>
    Dictionary<string, List<Action<string, bool>>> _observers = new Dictionary<string, List<Action<string, bool>>>();
    /// <summary>
    /// Preload actions sent and not yet answered; while it is nonempty, LoaderFinish is false and
    /// the first request of a session can be deferred.
    /// </summary>
    List<string> _preloadLoaderCaches = new List<string>();
    /// <summary>
    /// Backend actions in send order. Only the one at index 0 has been handed to LoaderManager; the
    /// rest wait for the ones before them to complete.
    /// </summary>
    List<string> _backendLoaderList = new List<string>();
    /// <summary>
    /// Backend actions seen since the last Init, which is the only place it is cleared; a repeat
    /// send of one takes the first branch in SendLoader.
    /// </summary>
    HashSet<string> _backendLoaderSet = new HashSet<string>();

    /// <summary>
    /// Actions whose outstanding answers gate a deferred first request through
    /// _preloadLoaderCaches.
    /// </summary>
    public static List<string> preloadLoader = new List<string>()
    {
        "player:loadUserBank",
        "gift:getBigTimeChest",
        "Wishing:loadData",
        "Mail:getUnReadCount",
        "Player:getPaymentLevel",
        "Alliance:loadWarList",
        "legend:getHeroList"
    };

    /// <summary>
    /// Actions that SendLoader runs strictly one after another instead of sending at once.
    /// </summary>
    public static List<string> backendLoader = new List<string>()
    {
        "Alliance:checkFirstJoinAlliance",
        "casino:getDiyInfo",
        "Wonder:getKingdomBuffList",
        "Activity:getSuperLoginState",
        "PaymentReturn:getPaymentReturnInfo",
        "casino:getLuckyInfo",
        "player:paymentPackage",
        "activity:loginCheckSingleActivityState",
        "AllianceTech:getResearches",
        "Chat:getInitChatRooms",
        "PVP:getWatchTowerEvents",
        "player:checkShieldingPay",
        "anniversary:getKingsConflictList"
    };
    #endregion
    /// <summary>
    /// Adding the same delegate twice for one action is ignored, so it runs once per response.
    /// </summary>
    public void AddObserver(string action, Action<string, bool> handler)
    {
        List<Action<string, bool>> handlers = null;

        if (_observers.ContainsKey(action))
        {
            handlers = _observers[action];
        }
        else
        {
            handlers = new List<Action<string, bool>>();
            _observers.Add(action, handlers);
        }

        if (!handlers.Contains(handler))
        {
            handlers.Add(handler);
        }
    }

    /// <summary>
    /// Removing the last handler also deletes the action key, so CheckObserver then finds nothing
    /// for it.
    /// </summary>
    public void RemoveObserver(string action, Action<string, bool> handler)
    {
        List<Action<string, bool>> handlers = null;

        if (_observers.ContainsKey(action))
        {
            handlers = _observers[action];

            if (handlers.Contains(handler))
            {
                handlers.Remove(handler);
            }

            if (handlers.Count == 0)
            {
                _observers.Remove(action);
            }
        }
    }

    void CheckObserver(string action, bool success)
    {
        if (_observers.ContainsKey(action))
        {
            List<Action<string, bool>> handlers = _observers[action];

            for (int i = 0; i < handlers.Count; i++)
            {
                handlers[i].Invoke(action, success);
            }
        }
    }

    #region Unity Callback

    /// <summary>
    /// Only the first RequestManager becomes inst and runs Init; later ones keep null queues and no
    /// assistant.
    /// </summary>
    void Awake()
    {
        if (RequestManager.inst != null)
        {
            Debug.LogError("There is should be only one RequestManager object");
        }
        else
        {
            RequestManager.inst = this;

            Init();
        }
    }

    /// <summary>
    /// Sets SeqNum to 1, which SendRequest treats as the first request of a session.
    /// </summary>
    void Init()
    {
        this.requestQueue = new Queue<LoaderBatch>();
        this.backendLoaderDict = new Dictionary<string, LoaderBatch>();
        NetApi.inst.SeqNum = 1;
        this.assistant = new RequestAssistant();
        _preloadLoaderCaches.Clear();
        _backendLoaderList.Clear();
        _backendLoaderSet.Clear();
    }

    void OnDestroy()
    {
        if (RequestManager.inst == this)
        {
            RequestManager.inst = null;
        }
    }

    /// <summary>
    /// Resets session state but keeps the request queue and loader caches. Observers are dropped,
    /// and the new assistant starts with a block count of zero.
    /// </summary>
    public void Dispose()
    {
        NetApi.inst.SeqNum = 1;
        _isRestart = false;
        _observers.Clear();
        this.assistant = new RequestAssistant();
    }

    /// <summary>
    /// The action must split into exactly "class:method", or an error is reported through
    /// MessageHub and nothing is sent. The token and client version are written into postData, so a
    /// table passed by the caller is modified.
    /// </summary>
    public void SendLoader(string action, Hashtable postData = null, Action<bool, object> callback = null, bool autoRetry = true, bool useStack = false)
    {
        string[] parts = action.Split(':');
        if (parts == null || parts.Length != 2)
        {
            MessageHub.inst.OnError(action, "is not server action");
            return;
        }

        // Recording a preload action keeps LoaderFinish false until OnCallback removes it.
        if (preloadLoader.Contains(action))
        {
            if (!_preloadLoaderCaches.Contains(action))
            {
                _preloadLoaderCaches.Add(action);
            }
        }

        if (postData == null)
        {
            postData = new Hashtable();
        }

        postData["token"] = NetApi.inst.Token;
        postData["client_version"] = NativeManager.inst.AppMajorVersion;

        Hashtable param = new Hashtable();
        param["class"] = parts[0];
        param["method"] = parts[1];
        param["params"] = postData;
        LoaderInfo loader = LoaderManager.inst.PopInfo();
        loader.Action = action;
        // TYPE_LOADER marks loader batches. On failure they post a failed message instead of the
        // restart prompt, and OnRequestFinished ignores them.
        loader.Type = LoaderManager.TYPE_LOADER;
        loader.TimeOut = MAX_TIME_OUT;
        loader.AutoRetry = autoRetry;
        loader.URL = NetApi.inst.BuildApiUrl(string.Empty);
        loader.PostData = param;
        loader.OnCallback = callback;
        LoaderBatch batch = LoaderManager.inst.PopBatch();
        batch.Type = loader.Type;
        batch.Add(loader);
        batch.processEvent += OnCallback;

        // On the first send, a backend action is appended to the list and started only if the list
        // was empty; otherwise its batch waits in backendLoaderDict. For example, sending A then B
        // starts A, and B starts after A's callback.
        if (backendLoader.Contains(action))
        {
            // On a repeat send, an action queued behind the head loses its waiting entry and the
            // new batch is sent at once. If the action is the head, the new batch is not sent. If
            // it is no longer queued, it is sent directly.
            if (_backendLoaderSet.Contains(action))
            {
                if (_backendLoaderList.Contains(action))
                {
                    if (_backendLoaderList[0] != action)
                    {
                        _backendLoaderList.Remove(action);
                        backendLoaderDict.Remove(action);
                        LoaderManager.inst.Add(batch, useStack, false);
                    }
                }
                else
                {
                    LoaderManager.inst.Add(batch, useStack, false);
                }
            }
            else
            {
                _backendLoaderSet.Add(action);

                if (_backendLoaderList.Count == 0)
                {
                    LoaderManager.inst.Add(batch, useStack, false);
                }

                _backendLoaderList.Add(action);
                backendLoaderDict.Add(action, batch);
            }
        }
        else
        {
            LoaderManager.inst.Add(batch, useStack, false);
        }
    }

    /// <summary>
    /// Wraps the action as "op" with its args, token, version, OS and account fields in a
    /// "call:commit" envelope, queues it, and may start it right away.
    /// </summary>
    public void SendRequest(string action, Hashtable postData = null, Action<bool, object> callback = null, bool blockScreen = true)
    {
        string[] parts = action.Split(':');

        if (parts == null || parts.Length != 2)
        {
            MessageHub.inst.OnError(action, "not server action");
            return;
        }

        LoaderInfo loader = LoaderManager.inst.PopInfo();
        Hashtable args = new Hashtable();
        args["op"] = action;
        args["args"] = postData;
        args["token"] = NetApi.inst.Token;
        args["cv"] = NetApi.inst.ConfigFilesVersion;
        args["bvg"] = NetApi.inst.BundlesVersionG;
        args["bvr"] = NetApi.inst.BundlesVersionR;
        args["os"] = NativeManager.inst.GetOS();
        args["fpid"] = AccountManager.Instance.IxnelixID;
        args["session_key"] = AccountManager.Instance.SessionKey;
        args["client_version"] = NativeManager.inst.AppMajorVersion;
        Hashtable param = new Hashtable();
        param["class"] = "call";
        param["method"] = "commit";
        param["params"] = args;
        param["race_mode"] = PlayerPrefsEx.GetInt("RaceMode", 0);
        loader.Action = action;
        // TYPE_REQUEST marks queued requests. Only these free the queue in OnRequestFinished and trigger
        // the restart prompt on failure.
        loader.Type = LoaderManager.TYPE_REQUEST;
        // Only a non-positive TimeOut on the popped info is replaced with MAX_TIME_OUT.
        if (loader.TimeOut <= 0)
        {
            loader.TimeOut = MAX_TIME_OUT;
        }
        loader.AutoRetry = true;
        loader.URL = NetApi.inst.BuildApiUrl(string.Empty);
        loader.PostData = param;
        loader.OnCallback = callback;
        loader.BlockScreen = blockScreen;
        LoaderBatch batch = LoaderManager.inst.PopBatch();
        batch.Type = loader.Type;
        batch.BlockScreen = blockScreen;
        batch.Add(loader);
        batch.processEvent += OnCallback;
        batch.finishedEvent += OnRequestFinished;

        // Adds one block count when blockScreen is set; OnRequestFinished removes it for the same
        // batch through HideSystemBlocker.
        assistant.ShowSystemBlocker(batch);
        requestQueue.Enqueue(batch);
        // The extra block is added when the queue grows to exactly MAX_REQUESGT. startBlock
        // records it, so OnRequestFinished can cancel it once the queue is shorter.
        if (requestQueue.Count == MAX_REQUESGT)
        {
            startBlock = true;
            assistant.Block();
        }

        // For the first request of a session (SeqNum 1), the request stays queued with waitRequest
        // set if preload answers are outstanding and the tutorial check returns true. OnCallback
        // then sends it after the last preload answer. In every other case it is sent now.
        if (NetApi.inst.SeqNum == 1)
        {
            if (!LoaderFinish)
            {
                if (TutorialManager.Instance.CheckTutorialIsFinish())
                {
                    waitRequest = true;
                }
                else
                {
                    SendRequest();
                }
            }
            else
            {
                SendRequest();
            }
        }
        else
        {
            SendRequest();
        }
    }
    /// <summary>
    /// Starts at most one queued request, and only while LoaderManager reports requests enabled;
    /// otherwise the queue waits for OnRequestFinished or a later call.
    /// </summary>
    void SendRequest()
    {
        waitRequest = false;
        if (LoaderManager.inst.RequestEnAble && requestQueue.Count != 0)
        {
            LoaderManager.inst.RequestStart(requestQueue.Dequeue());
        }
    }

    void PushRequestBatch(LoaderInfo info)
    {

    }

    /// <summary>
    /// Both loader and request batches report here. Observers are told first, then the reply is
    /// parsed or failed, then the preload cache, the deferred request and the backend chain advance
    /// in that order.
    /// </summary>
    void OnCallback(LoaderInfo info)
    {
        // Success here only means ResData was present before parsing, so a server error reply
        // still reports true to observers.
        CheckObserver(info.Action, info.ResData != null);

        if (info.ResData != null)
        {
            OnResult(info);
        }
        else
        {
            OnFailure(info);
        }

        if (_preloadLoaderCaches.Contains(info.Action))
        {
            _preloadLoaderCaches.Remove(info.Action);
        }

        // Sends the request deferred in SendRequest once every preload action has answered.
        if (waitRequest && LoaderFinish)
        {
            SendRequest();
        }

        // Finishing a backend action starts the new head from its stored batch. For example, with
        // [A, B, C], A's callback removes A and sends B.
        if (_backendLoaderList.Contains(info.Action))
        {
            _backendLoaderList.Remove(info.Action);
            backendLoaderDict.Remove(info.Action);

            if (_backendLoaderList.Count > 0)
            {
                string action = _backendLoaderList[0];
                LoaderManager.inst.Add(backendLoaderDict[action], false, false);
            }
        }        
    }

    /// <summary>
    /// Frees the LoaderManager request slot, lifts the queue-length block and this batch's screen
    /// block, then starts the next queued request.
    /// </summary>
    void OnRequestFinished(LoaderBatch batch)
    {
        //WARNING ONLY call Batch is accept by Advance coding
        if (batch.Type == LoaderManager.TYPE_REQUEST)
        {
            LoaderManager.inst.ReuqestDone();

            if (requestQueue.Count < MAX_REQUESGT && startBlock)
            {
                startBlock = false;
                assistant.CancelBlock();
            }
            assistant.HideSystemBlocker(batch);
			if (LoaderManager.inst.RequestEnAble && requestQueue.Count != 0)
			{
				LoaderManager.inst.RequestStart (requestQueue.Dequeue());
			}
		}
	}
	
	/// <summary>
	/// The decoded body must start with '{' to be parsed; an empty or other body leaves ht null,
	/// which CheckResult treats as a failure that is handled again.
	/// </summary>
	void OnResult(LoaderInfo info)
	{
		string content = Encryptor.LoaderDecode(info);
		Hashtable ht = null;
		if (string.IsNullOrEmpty (content))
		{
            D.error("[Illegal JSON]Json content is null.");
		}
		else if (content[0] != '{')
		{
            D.error("[Illegal JSON]" + content.Substring(0, System.Math.Min(content.Length, 20)) + "[Action]" + info.Action + "[Type]" + info.Type);
		}
		else
		{
            ht = Utils.Json2Object(content, true) as Hashtable;
		}

		bool isReSend = true;
		// Only ok codes 0 and 1 return true. For code 0 the message is still posted, but with Ret
		// false and an error shown.
		if (CheckResult(ht, info, ref isReSend))
		{
            MessageInfo message = MessageHub.inst.PopMsgInfo();
            message.Action = info.Action;
            message.Callback = info.OnCallback;
            message.Ret = true;

            // The server time, data and payload fields are each copied onto the message only if
            // present.
            if(ht.ContainsKey("time") && ht["time"] != null)
            {
                message.TimeStamp = long.Parse(ht["time"].ToString());
            }
            if (ht.ContainsKey ("data"))
			{
                    message.Data = ht ["data"];
			}
            if (ht.ContainsKey("payload"))
            {
                message.Payload = ht["payload"];
            }
            // A payload with errmsg is shown as "errno errmsg"; a payload that is not a table
            // shows "unknown error".
            if (ht.ContainsKey("ok") && ht["ok"].ToString() == "0")
            {
               message.Ret = false;
               Hashtable payload = ht["payload"] as Hashtable;
                if (payload != null)
                {
                    if (payload.ContainsKey("errmsg"))
                    {
                        this.ShowError(info.Action, string.Format("{0} {1}", payload["errno"].ToString(), payload["errmsg"].ToString()));
                    }
                }
                else
                {
                    this.ShowError(info.Action, "unknown error");
                }
            }
			MessageHub.inst.OnMessage(message);
		}
		else
		{
			// isReSend is false for codes 2 and 3, whose handlers have already opened a restart or
			// quit prompt, so no further failure handling follows.
			if (isReSend)
			{
                // For code 4, a copy of the info is kept and NetWorkDetector shows a retry tip
                // that calls RetryFail; the failure path is skipped.
                if(info.ErrorMsg == "ok = 4")
                {
                    this.info = info.Clone();
                    NetWorkDetector.Instance.RetryTip(RetryFail);
                    return;
                }
				NetApi.inst.SeqNum--;	
				OnFailure(info);	
			}
		}
	}

    /// <summary>
    /// Resends the saved code-4 request through SendRequest with the default blockScreen, first
    /// stepping SeqNum back as the failure path does. It then clears the copy so it runs only once.
    /// </summary>
    void RetryFail()
    {
        if(info != null)
        {
            NetApi.inst.SeqNum--;
            SendRequest(info.Action, info.PostData, info.OnCallback);
            info = null;
        }
    }

	/// <summary>
	/// Nothing is shown until GameEngine is ready. Request failures go to the restart prompt; any
	/// other type is posted to MessageHub with the caller's callback and Ret false.
	/// </summary>
	void OnFailure (LoaderInfo info)
	{
        if (!GameEngine.IsReady())
        {
            return;
        }

        if(info.Type == LoaderManager.TYPE_REQUEST)
        {
            // A TYPE_REQUEST failure with neither a timeout nor an ErrorMsg produces nothing here.
            if (info.IsTimeOut || info.ErrorMsg != null)
            {
                ShowRetry(info.Action, info.ErrorMsg);
            }
        }
        else
        {
            MessageInfo message = MessageHub.inst.PopMsgInfo();
            message.Action = info.Action;
            message.Callback = info.OnCallback;
            message.Ret = false;
            MessageHub.inst.OnMessage(message);
        }
    }
	
	void ReSendRequest()
	{
		LoaderManager.inst.RequestRetry ();
	}
	//Game restart logic
	void ShowRetry(string action, string errmsg)
	{
        if (_isRestart)
            return;

        string message = ScriptLocalization.Get("network_error_timeout_description");

        if (!NetWorkDetector.Instance.IsReadyRestart())
        {
            NetWorkDetector.Instance.SendRestartGameError2RUM(NetWorkDetector.RestartErrorType.Request, action, errmsg);
        }

        NetWorkDetector.Instance.RestartGame(message, true);
    }

    void ShowError(string action, string errmsg)
    {
        if (_isRestart)
            return;
        MessageHub.inst.OnError(action, errmsg);
    }

    /// <summary>
    /// Maps "ok": 0 and 1 succeed; 2 (maintenance) and 3 (data error) fail and turn off resending;
    /// 4 and unknown codes fail with ErrorMsg set. A null table or missing field fails and leaves
    /// ErrorMsg unchanged.
    /// </summary>
    bool CheckResult(Hashtable ht, LoaderInfo info,  ref bool needToHandler)
	{
        needToHandler = true;
		if (ht != null && ht.ContainsKey("ok"))
        {
            switch (ht["ok"].ToString())
            {
                case "0":
                    return HandleException0(ht);

                case "1":
                    return HandleException1(ht);

                case "2":
                    needToHandler = false;
                    info.ErrorMsg = "server_maintenance";
                    return HandleException2(ht);

                case "3":
                    needToHandler = false;
                    return HandleException3(info.Action, ht);

                case "4":
                    info.ErrorMsg = "ok = 4";
                    return HandleException4(ht);

                default:
                    info.ErrorMsg = "ok = " + ht["ok"].ToString();
                    break;
            }
        }
		return false;
    }

    /// <summary>
    /// Always returns true. An errno ending in 0 pauses the tutorial and shows the exception popup,
    /// ending in 1 shows nothing, and other digits show the popup without pausing. Nothing is shown
    /// without a UI manager, a payload table or an errno.
    /// </summary>
    bool HandleException0(Hashtable ht)
    {
        Hashtable payload = ht["payload"] as Hashtable;

        if (UIManager.inst != null && payload != null && payload.ContainsKey("errno"))
        {
            int errId = int.Parse(payload["errno"].ToString());

            switch (errId % EXCEPTION_0_MAX_COUNT)
            {
                case EXCEPTION_0_DEFAULT:
                {
                    TutorialManager.Instance.Pause();
                    UIManager.inst.ShowSystemBlocker("CommonBlocker", new CommonBlocker.Parameter {
                        type = CommonBlocker.CommonBlockerType.confirmation,
                        displayType = 11,
                        title = Utils.XLAT("exception_title"),
                        buttonEventText = Utils.XLAT("exception_button"),
                        descriptionText = ScriptLocalization.Get(string.Format("exception_{0}", payload["errno"].ToString())),
                        buttonEvent = null,
                    });
                    break;
                }

                case EXCEPTION_0_WITHOUT_POPUP:
                {
                    break;
                }
                default:
                {
                    UIManager.inst.ShowSystemBlocker("CommonBlocker", new CommonBlocker.Parameter
                    {
                        type = CommonBlocker.CommonBlockerType.confirmation,
                        displayType = 11,
                        title = Utils.XLAT("exception_title"),
                        buttonEventText = Utils.XLAT("exception_button"),
                        descriptionText = ScriptLocalization.Get(string.Format("exception_{0}", payload["errno"].ToString())),
                        buttonEvent = null,
                    });
                    break;
                }
            }
        }

        return true;
	}

    bool HandleException1(Hashtable ht)
    {
        return true;
	}

	/// <summary>
	/// Reads the opening time from "msg" as Unix seconds. A missing or unparsable value leaves it
	/// at 0, so no remaining-time text is built.
	/// </summary>
	bool HandleException2(Hashtable ht)
	{
        Dictionary<string, string> replaceItem = new Dictionary<string, string>();
        int openTime = 0;

        if (ht.ContainsKey("msg"))
        {
            string openTimeText = ht["msg"].ToString();
            int.TryParse(openTimeText, out openTime);
        }
        int secondseRemained = 0;
        if(openTime > 0)
        {
            // Remaining seconds are rounded up to whole minutes; for example, 61 seconds left
            // gives 1 full minute plus 1 for the remainder, so 2.
            secondseRemained = (int)(openTime - Utils.ClientSideUnixUTCSeconds);

            if (secondseRemained > 0)
            {
                int min = secondseRemained / 60;
                if(secondseRemained % 60 > 0)
                {
                    min += 1;
                }
                replaceItem.Add("0", min.ToString());
            }
        }

        var errorTitle = ScriptLocalization.Get("server_maintenance_time_title");
        var errorMessage = ScriptLocalization.GetWithPara("server_maintenance_time_description",  replaceItem);
        string btnText = null;
        // A zero or past remaining time is made positive and rounded up the same way; for example,
        // -90 becomes 90 seconds, which gives 2 minutes.
        if (secondseRemained <= 0)
        {
            secondseRemained = Mathf.Abs(secondseRemained);
            int minutes = secondseRemained / 60;
            if(secondseRemained % 60 > 0)
            {
                minutes += 1;
            }
            replaceItem.Clear();
            replaceItem.Add("0", minutes.ToString());
            errorMessage = ScriptLocalization.GetWithPara("toast_server_not_open_yet", replaceItem);
            btnText = ScriptLocalization.Get("event_server_ready_login");
        }
        // The title, message and button text from the branches above are all overwritten here, so
        // the prompt shows the opening month, day and short time with the default button.
        var startDate = Utils.ServerTime2DateTime(openTime);
        replaceItem.Clear();
        replaceItem.Add("0", startDate.Month.ToString());
        replaceItem.Add("1", startDate.Day.ToString());
        replaceItem.Add("2", startDate.ToString("t"));
        errorTitle = ScriptLocalization.Get("server_maintenance_time_title");
        errorMessage = ScriptLocalization.GetWithPara("load_event_teltatix_start_date", replaceItem);
        btnText = null;

        if (!NetWorkDetector.Instance.IsReadyRestart())
        {
            NetWorkDetector.Instance.SendRestartGameError2RUM(NetWorkDetector.RestartErrorType.Maintenance, string.Empty, string.Empty);
        }

        // Returns false so OnResult treats the reply as failed, while the cleared isReSend stops
        // any further handling.
        NetWorkDetector.Instance.RestartOrQuitGame(errorMessage, errorTitle, btnText);
        return false;
	}

    /// <summary>
    /// A "msg" value replaces the default text only in the error report; the player always sees the
    /// localized data-sync message.
    /// </summary>
    bool HandleException3(string action, Hashtable ht)
    {
        string errMsg = "server msg = ";
        if (ht.ContainsKey("msg"))
        {
            errMsg = ht["msg"].ToString();
        }
        string errorTitle = ScriptLocalization.Get("data_error_title");
        string errorMessage = ScriptLocalization.Get("data_error_sync_description");


        if (!NetWorkDetector.Instance.IsReadyRestart())
        {
            NetWorkDetector.Instance.SendRestartGameError2RUM(NetWorkDetector.RestartErrorType.ServerError, action, errMsg);
        }

        NetWorkDetector.Instance.RestartOrQuitGame(errorMessage, errorTitle);
        return false;
    }

    /// <summary>
    /// CheckResult has already set ErrorMsg to "ok = 4", so returning false sends OnResult down the
    /// retry-tip path.
    /// </summary>
    bool HandleException4(Hashtable ht)
    {
        return false;
    }
    #endregion

    #region RequestAssistant Delegate
    private void RestartGame()
    {
        NetServerTime.inst.StopSyncTime();
        UIManager.inst.CloseDlg();
        GameEngine.Instance.RestartGame();
    }

    /// <summary>
    /// Marks a restart so that later ShowRetry and ShowError calls do nothing until Dispose.
    /// </summary>
    private void RestartGame(string error)
    {
        _isRestart = true;
        NetServerTime.inst.StopSyncTime();
        UIManager.inst.CloseDlg();
    }
    #endregion RequestAssistant

    RequestAssistant assistant;

    bool waitRequest = false;
    bool waitLoader = false;
    bool startBlock = false;
    /// <summary>
    /// True whenever no preload action is awaiting its callback, including before any loader has
    /// been sent.
    /// </summary>
    bool LoaderFinish
    {
        get
        {
            return _preloadLoaderCaches.Count == 0;
        }
    }

    #region interface
    /// <summary>
    /// Shares the assistant's block count with requests, so each Show must be matched by a Hide or
    /// the wait screen stays up.
    /// </summary>
    public void ShowFullScreenBlock()
    {
        assistant.Block();
    }

    public void HideFullScreenBlock()
    {
        assistant.CancelBlock();
    }

    /// <summary>
    /// Switches the wait screen to its retry state, but only if the FullScreenWait blocker object
    /// exists.
    /// </summary>
    public void ShowRetryTip()
    {
        assistant.ShowRetry();
    }
    #endregion interface

    /// <summary>
    /// Copy of the last code-4 request, held until RetryFail resends it.
    /// </summary>
    LoaderInfo info = null;
    #region test code
    static Dictionary<string, int> cbh;
    #endregion test code

    #region coroutine
    /// <summary>
    /// Lets code outside MonoBehaviours run coroutines on this object; a null enumerator is
    /// ignored.
    /// </summary>
    public void BeginCoroutine(IEnumerator enu)
    {
        if (enu != null)
        {
            base.StartCoroutine(enu);
        }
    }
    #endregion
}
