/*
 * Translates incoming chat messages through an HTTP service. onMessageReceived filters for
 * ordinary chat from other players while the NLP mode is TEST, and calls Translate. Translate
 * builds a signed request, queues it through the loader manager without retry, and subscribes
 * OnOneFileDone to the batch. OnOneFileDone hands the raw response text to the callback. The
 * callback parses JSON and, on errorCode 0 with a targetText, writes the translation and detected
 * source language into the message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NLPTrans;
public class NLPMachine
{
    public const int MAX_TIME_OUT = 10;

    public void onMessageReceived(Chat.ChatMessage message)
    {
            if (PlayerData.inst.NLPTypeValue == PlayerData.NLPType.TEST && message.traceData.type == Chat.ChatMessageType.TYPE_CHAT && message.senderUid != PlayerData.inst.uid)
            {
                Translate(message.chatText, Language.TranslateTarget, message.language, message.senderUid.ToString(), Chat.ChatDlg.openType.ToString(), (bool arg1, object arg2) =>
                {
                    if (arg1)
                    {
                        Hashtable data = Utils.Json2Object(arg2.ToString(), true) as Hashtable;
                        if (data != null)
                        {
                            if (data.ContainsKey("errorCode"))
                            {
                                string strErrorCode = data["errorCode"].ToString();
                                // A non-numeric errorCode makes int.Parse throw inside the
                                // callback.
                                int errorCode = int.Parse(strErrorCode);
                                if (errorCode == 0)
                                {
                                    Hashtable translation = data["translation"] as Hashtable;
                                    if (translation != null)
                                    {

                                        if (translation.ContainsKey("targetText"))
                                        {
                                            message.translateText= translation["targetText"].ToString();
                                            message.showTranslated = true;
                                            if (translation.ContainsKey("source"))
                                            {
                                                // The message's language is replaced with the
                                                // service's detected source, when the response
                                                // includes one.
                                                message.language = translation["source"].ToString();
                                            }
                                            message.translateType = Language.TranslateTarget;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            );
            }
    }
    public void Translate(string source, string targetLanguage, string sourceLanguage, string uid,string usingCase,Action<bool,object> callback)
    {
        // Epoch plus server seconds, formatted as year-month-day, then a literal T, the time and a
        // literal Z, so the timestamp follows server time rather than the device clock.
        DateTime utcTime = new DateTime(1970, 1, 1);
        DateTime tempTime = utcTime.AddSeconds(NetServerTime.inst.ServerTimestamp);
        string timeStamp = tempTime.ToString("yyyy-MM-dd\\THH:mm:ss\\Z");

        IDictionary<string, string> queryParams = new Dictionary<string, string>();
        queryParams.Add("source", sourceLanguage);
        queryParams.Add("target", targetLanguage);
        queryParams.Add("q", source);
        queryParams.Add("timeStamp", timeStamp);
        queryParams.Add("appId", Ixnelix.Internal.IxnelixSettings.IxnelixGameId);
        queryParams.Add("userId", uid);
        if (PlayerData.inst.NLPEngineValue == PlayerData.NLPEngine.BING)
        {
            // Only one engine setting adds the debug parameter, so the request content differs per
            // engine.
            queryParams.Add("debug", "2");
        }
        NLPParam transParam = NLPUtils.PrepareRequest(queryParams, "/api/v2/translate", "http://translate.example/api/v2/translate");

        LoaderInfo info = LoaderManager.inst.PopInfo();
        info.Action = "nlpTranslate";
        info.Type = LoaderInfo.eLoadType.Raw;
        info.TimeOut = MAX_TIME_OUT;
        info.AutoRetry = false;
        info.URL = transParam.url;
        info.RawPostData = transParam.requestContent;
        info.Headers = transParam.configHeaders;
        info.OnCallback = callback;
        LoaderBatch batch = LoaderManager.inst.PopBatch();
        batch.Type = info.Type;
        batch.Add(info);
        LoaderManager.inst.Add(batch, false, true);
        // Each call subscribes to its own batch, so every request is reported once through its own
        // info.
        batch.processEvent += OnOneFileDone;
    }
    protected virtual void OnOneFileDone(LoaderInfo info)
    {
        //先处理错误
        if (!string.IsNullOrEmpty(info.ErrorMsg))
        {
            // On error only a warning is logged; the callback is not invoked, so callers only ever
            // hear success from this path.
            D.warn("[Loading Error]:" + info.ErrorMsg + " Action =" + info.Action);
        }
        else
        {
            if (info.OnCallback != null)
            {
                info.OnCallback(true, Utils.ByteArray2String(info.ResData));
            }
        }
    }
}
