/*
 * Maps the build's distribution channel to the per-channel strings, token lists, version flag and
 * payment wrapper that the rest of the game uses. The Channel property is the single source of
 * truth: it checks the Is...Define methods in a fixed priority order and falls back to the runtime
 * platform. Every other lookup switches on Channel, except that GetChannel and GetIAPChannel
 * decide from the editor flag, the platform and IsiOSCNDefine before consulting it. Nothing is
 * stored, so each call recomputes Channel, and a result changes only if a define method's result
 * changes.
 */
using System;
using System.Collections.Generic;
using Funplus;
using Funplus.Abstract;
using Funplus.Internal;
using UnityEngine;

/// <summary>
/// 定义配置
/// </summary>
public class CustomDefine {

    /// <summary>
    /// 渠道枚举
    /// </summary>
    public enum ChannelEnum {
        /// <summary>
        /// Channel returns None when no define matches and the platform is neither Android nor
        /// iPhone; IOS and GooglePlay come from the platform checks rather than from a define.
        /// </summary>
        None = 0,
        IOS = 1,
        GooglePlay = 2,
        Amazon = 3,
        Onestore = 4,
        Samsung = 5,
        Mycard = 6,
        RUUC = 7,
        ALIPAY = 8,
        WECHAT = 9,
        OFFICIAL = 10,
        TAPTAP = 11,
        TORLAZO = 12,
        IOSCN = 13,
    }
    /// <summary>
    /// 获取渠道给服务器用的
    /// </summary>
    /// <returns>渠道</returns>
    public static string GetSeverChannel() {
        // Stays empty for channels without a case, which are None, IOS and GooglePlay; unlike
        // GetChannel there is no default, no editor check and no iPhone branch.
        string channel = string.Empty;
        switch (Channel) {
            // Mycard, ALIPAY, WECHAT and OFFICIAL all report "official" here, while GetChannel
            // keeps them apart (for example Mycard gives "my_card" there).
            case ChannelEnum.Mycard:
            case ChannelEnum.ALIPAY:
            case ChannelEnum.WECHAT:
            case ChannelEnum.OFFICIAL:
                channel = "official";
                break;
            case ChannelEnum.Amazon:
                channel = "amazon";
                break;
            case ChannelEnum.Samsung:
                channel = "samsung";
                break;
            case ChannelEnum.Onestore:
                channel = "onestore";
                break;
            case ChannelEnum.TAPTAP:
                channel = "tap_tap";
                break;
            case ChannelEnum.RUUC:
                channel = "ru_uc";
                break;
            case ChannelEnum.IOSCN:
                channel = "ios_cn";
                break;
            case ChannelEnum.TORLAZO:
                channel = "cn37";
                break;
        }
        return channel;
    }
    /// <summary>
    /// 获取渠道
    /// </summary>
    /// <returns>渠道</returns>
    public static string GetChannel() {
        // In the editor the result is empty whatever Channel is, so editor sessions report no
        // store channel.
        if(Application.isEditor) {
            return string.Empty;
        }
        string channel = string.Empty;
        // Every iPhone build reports "apple" unless the iOS China define is set. The switch below applies
        // only to other platforms.
        if(Application.platform == RuntimePlatform.IPhonePlayer) {
            // "ios_cn" matches the string GetSeverChannel returns for ChannelEnum.IOSCN.
            if (IsiOSCNDefine()) {
                return "ios_cn";
            }
            return "apple";
        } else {
            // IOSCN has no case in this switch, so on non-iPhone platforms it falls to the default
            // together with None, IOS and GooglePlay.
            switch (Channel) {
                case ChannelEnum.OFFICIAL:
                    channel = "official";
                    break;
                case ChannelEnum.Amazon:
                    channel = "amazon";
                    break;
                case ChannelEnum.Samsung:
                    channel = "samsung";
                    break;
                case ChannelEnum.Onestore:
                    channel = "onestore";
                    break;
                case ChannelEnum.Mycard:
                    channel = "my_card";
                    break;
                case ChannelEnum.ALIPAY:
                    channel = "alipay";
                    break;
                case ChannelEnum.WECHAT:
                    channel = "wechat";
                    break;
                case ChannelEnum.RUUC:
                    channel = "ru_uc";
                    break;
                case ChannelEnum.TAPTAP:
                    channel = "tap_tap";
                    break;
                case ChannelEnum.TORLAZO:
                    channel = "cn37";
                    break;
                default:
                    channel = "google";
                    break;
            }
        }

        return channel;
    }
    /// <summary>
    /// 获取adjust渠道信息
    /// </summary>
    /// <returns>adjust信息</returns>
    public static string[] GetAdjustInfo() {
        // Either three entries are returned, in the order app token, token, then an extra value
        // that is empty for most channels, or an empty array for TORLAZO, None and any channel
        // without a case; callers should check Length before indexing.
        List<string> adjustInfo = new List<string>();
        switch(Channel) {
            case ChannelEnum.Amazon:
                adjustInfo.Add("YOUR_ADJUST_APP_TOKEN_1");
                adjustInfo.Add("YOUR_ADJUST_TOKEN_1");
                adjustInfo.Add(string.Empty);
                break;
            case ChannelEnum.Samsung:
                adjustInfo.Add("YOUR_ADJUST_APP_TOKEN_2");
                adjustInfo.Add("YOUR_ADJUST_TOKEN_2");
                adjustInfo.Add(string.Empty);
                break;
            case ChannelEnum.Onestore:
                adjustInfo.Add("YOUR_ADJUST_APP_TOKEN_3");
                adjustInfo.Add("YOUR_ADJUST_TOKEN_3");
                adjustInfo.Add(string.Empty);
                break;
            // OFFICIAL, Mycard, ALIPAY, WECHAT and TAPTAP share the same first two entries; only
            // TAPTAP adds a non-empty third one.
            case ChannelEnum.OFFICIAL:
                adjustInfo.Add("YOUR_ADJUST_APP_TOKEN_4");
                adjustInfo.Add("YOUR_ADJUST_TOKEN_4");
                adjustInfo.Add(string.Empty);
                break;
            case ChannelEnum.Mycard:
                adjustInfo.Add("YOUR_ADJUST_APP_TOKEN_4");
                adjustInfo.Add("YOUR_ADJUST_TOKEN_4");
                adjustInfo.Add(string.Empty);
                break;
            case ChannelEnum.ALIPAY:
                adjustInfo.Add("YOUR_ADJUST_APP_TOKEN_4");
                adjustInfo.Add("YOUR_ADJUST_TOKEN_4");
                adjustInfo.Add(string.Empty);
                break;
            case ChannelEnum.WECHAT:
                adjustInfo.Add("YOUR_ADJUST_APP_TOKEN_4");
                adjustInfo.Add("YOUR_ADJUST_TOKEN_4");
                adjustInfo.Add(string.Empty);
                break;
            case ChannelEnum.TAPTAP:
                adjustInfo.Add("YOUR_ADJUST_APP_TOKEN_4");
                adjustInfo.Add("YOUR_ADJUST_TOKEN_4");
                adjustInfo.Add("YOUR_ADJUST_EXTRA_TOKEN_1");
                break;
            case ChannelEnum.RUUC:
                adjustInfo.Add("YOUR_ADJUST_APP_TOKEN_5");
                adjustInfo.Add("YOUR_ADJUST_TOKEN_5");
                adjustInfo.Add("YOUR_ADJUST_EXTRA_TOKEN_2");
                break;
            // TORLAZO adds nothing, so while Channel resolves to TORLAZO the returned array is
            // empty.
            case ChannelEnum.TORLAZO:
                break;
            case ChannelEnum.GooglePlay:
                adjustInfo.Add("YOUR_ADJUST_APP_TOKEN_5");
                adjustInfo.Add("YOUR_ADJUST_TOKEN_6");
                adjustInfo.Add(string.Empty);
                break;
            case ChannelEnum.IOS:
                adjustInfo.Add("YOUR_ADJUST_APP_TOKEN_6");
                adjustInfo.Add("YOUR_ADJUST_TOKEN_7");
                adjustInfo.Add(string.Empty);
                break;
            case ChannelEnum.IOSCN:
                adjustInfo.Add("YOUR_ADJUST_APP_TOKEN_7");
                adjustInfo.Add("YOUR_ADJUST_TOKEN_8");
                adjustInfo.Add(string.Empty);
                break;
        }
        return adjustInfo.ToArray();
    }
    /// <summary>
    /// 获取资源版本标志
    /// </summary>
    /// <returns>资源版本标志</returns>
    public static string GetVersionFlag() {
        // Each flag begins with a dot, e.g. Amazon gives ".Z"; None, IOS and GooglePlay reach the
        // default and return an empty string.
        string flag = string.Empty;
        switch (Channel) {
            case ChannelEnum.Amazon:
                flag = @".Z";
                break;
            case ChannelEnum.Samsung:
                flag = @".S";
                break;
            case ChannelEnum.Onestore:
                flag = @".K";
                break;
            case ChannelEnum.Mycard:
                flag = @".C";
                break;
            case ChannelEnum.RUUC:
                flag = @".U";
                break;
            case ChannelEnum.ALIPAY:
                flag = @".A";
                break;
            case ChannelEnum.WECHAT:
                flag = @".W";
                break;
            case ChannelEnum.TAPTAP:
                flag = @".T";
                break;
            case ChannelEnum.OFFICIAL:
                flag = @".O";
                break;
            case ChannelEnum.TORLAZO:
                flag = @".37";
                break;
            case ChannelEnum.IOSCN:
                flag = @".I";
                break;
            default:
                break;
        }
        return flag;
    }
    /// <summary>
    /// 获取下发商品用的支付渠道
    /// </summary>
    /// <returns>支付渠道</returns>
    public static string GetIAPChannel() {
        // Same structure as GetChannel (editor empty, iPhone decided by IsiOSCNDefine), but it
        // returns payment channel identifiers, several of which differ from GetChannel's: Amazon
        // is "amazoniap" here and "amazon" there.
        if(Application.isEditor) {
            return string.Empty;
        }
        string channel = string.Empty;
        if(Application.platform == RuntimePlatform.IPhonePlayer) {
            // On iPhone the result ignores Channel: "applecniap" when IsiOSCNDefine is true,
            // otherwise "appleiap".
            if (IsiOSCNDefine()) {
                return "applecniap";
            }
            return "appleiap";
        } else {
            switch (Channel) {
                case ChannelEnum.OFFICIAL:
                    channel = "official";
                    break;
                case ChannelEnum.Amazon:
                    channel = "amazoniap";
                    break;
                case ChannelEnum.Samsung:
                    channel = "samsungiap";
                    break;
                case ChannelEnum.Onestore:
                    channel = "onestore";
                    break;
                case ChannelEnum.Mycard:
                    channel = "mycard";
                    break;
                case ChannelEnum.ALIPAY:
                    channel = "alipay";
                    break;
                case ChannelEnum.WECHAT:
                    channel = "wechat";
                    break;
                case ChannelEnum.RUUC:
                    channel = "ru_uc";
                    break;
                case ChannelEnum.TAPTAP:
                    channel = "tap_tap";
                    break;
                case ChannelEnum.TORLAZO:
                    channel = "cn37";
                    break;
                default:
                    // None, IOS, GooglePlay and IOSCN all end up here on non-iPhone platforms.
                    channel = "googleplayiap";
                    break;
            }
        }
        return channel;
    }
    /// <summary>
    /// 获取SDK标识flag用于区分资源版本和打包
    /// </summary>
    /// <returns>SDK标识flag用于区分资源版本和打包</returns>
    public static string GetSDKFlag() {
        string flag = string.Empty;
        // Editor builds return "editor" before the environment setting is read.
        if(Application.isEditor) {
            return "editor";
        }
        flag = @".sandbox";
        if(FunplusSettings.Environment != @"sandbox") {
            flag = @".pro";
        }
        flag = string.Empty;
        return flag;
    }
    /// <summary>
    /// 是否是特殊渠道
    /// </summary>
    /// <returns>是否是特殊渠道</returns>
    public static bool IsSpecialChannel() {
        // True for every channel except None, IOS and GooglePlay, that is, whenever a
        // define-selected channel such as TORLAZO or IOSCN is active.
        return Channel != ChannelEnum.None && Channel != ChannelEnum.IOS && Channel != ChannelEnum.GooglePlay;
    }
    /// <summary>
    /// 当前渠道
    /// </summary>
    public static ChannelEnum Channel {
        // The first check that returns true wins, so the order of these checks is the priority
        // when more than one define is on. The platform checks run only when every define check
        // returns false. Nothing is cached; each access re-runs the whole chain.
        get {
            if (IsOfficialDefine()) {
                return ChannelEnum.OFFICIAL;
            }

            if(IsAmazonDefine()) {
                return ChannelEnum.Amazon;
            }

            if(IsSamsungIapDefine()) {
                return ChannelEnum.Samsung;
            }

            if(IsOnestoreDefine()) {
                return ChannelEnum.Onestore;
            }

            if(IsMyCardDefine()) {
                return ChannelEnum.Mycard;
            }

            if (IsRUUCDefine()) {
                return ChannelEnum.RUUC;
            }

            if(IsAlipayDefine()) {
                return ChannelEnum.ALIPAY;
            }

            if(IsWechatDefine()) {
                return ChannelEnum.WECHAT;
            }

            if (IsTapTapDefine()) {
                return ChannelEnum.TAPTAP;
            }

            // As shown, every check before this returns false and IsTorlaZoPackage returns true,
            // so the getter returns TORLAZO, and the IOSCN and platform branches below are not
            // reached.
            if (IsTorlaZoPackage()) {
                return ChannelEnum.TORLAZO;
            }

            if (IsiOSCNDefine()) {
                return ChannelEnum.IOSCN;
            }

            if(Application.platform == RuntimePlatform.Android) {
                return ChannelEnum.GooglePlay;
            }

            if(Application.platform == RuntimePlatform.IPhonePlayer) {
                return ChannelEnum.IOS;
            }

            return ChannelEnum.None;
        }
    }
    /// <summary>
    /// RU UC define
    /// </summary>
    /// <returns>RU UC define</returns>
    public static bool IsRUUCDefine() {
        // Like the other Is...Define methods up to IsWechatDefine, this returns a constant false,
        // which keeps its channel out of Channel's priority chain.
        return false;
    }
    /// <summary>
    /// TapTap Define
    /// </summary>
    /// <returns>TapTap Define</returns>
    public static bool IsTapTapDefine() {
        return false;
    }
    /// <summary>
    /// 亚马逊define
    /// </summary>
    /// <returns>亚马逊define</returns>
    public static bool IsAmazonDefine() {
        return false;
    }

    /// <summary>
    /// 三星define
    /// </summary>
    /// <returns>三星define</returns>
    public static bool IsSamsungIapDefine() {
        return false;
    }
    /// <summary>
    /// onestore define
    /// </summary>
    /// <returns>是否开启Onestore</returns>
    public static bool IsOnestoreDefine() {
        return false;
    }
    /// <summary>
    /// 官网define
    /// </summary>
    /// <returns>官网define</returns>
    public static bool IsOfficialDefine() {
        return false;
    }
    /// <summary>
    /// mycard define
    /// </summary>
    /// <returns>mycard define</returns>
    public static bool IsMyCardDefine() {
        return false;
    }
    /// <summary>
    /// 支付宝define
    /// </summary>
    /// <returns>支付宝define</returns>
    public static bool IsAlipayDefine() {
        return false;
    }
    /// <summary>
    /// 微信define
    /// </summary>
    /// <returns>微信define</returns>
    public static bool IsWechatDefine() {
        return false;
    }
    /// <summary>
    /// 是否正式版本的SDK
    /// </summary>
    /// <returns>如果是正式版本的sdk返回true</returns>
    public static bool IsProductionSDK() {
        // Returns false as shown; IsSandboxSDK and IsAccountUnbindUnLock below do the same.
        bool ret = false;
        return ret;
    }
    /// <summary>
    /// 是否沙箱版本SDK
    /// </summary>
    /// <returns>如果是沙箱版本的sdk返回true</returns>
    public static bool IsSandboxSDK() {
        bool ret = false;
        return ret;
    }
    /// <summary>
    /// 官网账号是否永久锁定
    /// </summary>
    /// <returns>永久锁定返回true</returns>
    public static bool IsAccountUnbindUnLock() {
        bool ret = false;
        return ret;
    }
    /// <summary>
    /// 37玩定制
    /// </summary>
    /// <returns>37玩定制</returns>
    public static bool IsTorlaZoPackage() {
        // Returning true makes Channel resolve to TORLAZO, which selects "cn37" in GetChannel,
        // GetSeverChannel and GetIAPChannel, ".37" in GetVersionFlag, an empty GetAdjustInfo array
        // and TorlaZoIapAndroid as PaymentWrapper.
        return true;
    }
    /// <summary>
    /// iOS中国
    /// </summary>
    /// <returns>iOS中国</returns>
    public static bool IsiOSCNDefine() {
        bool result = false;
        // result starts as false, so this condition always passes and the answer is whatever
        // SettingReader reports for the "ios_cn" define key.
        if (!result) result = SettingReader.Instance.HasDefine(ChannelConst.IOS_CN);
        return result;
    }

    /// <summary>
    /// 是否开启ReYunSDK
    /// </summary>
    /// <returns>是否开启ReYunSDK</returns>
    public static bool IsReYunEnable() {
        // Defaults to true and becomes false only when IsiOSCNDefine is true; Channel plays no
        // part.
        bool result = true;
        if (IsiOSCNDefine()) {
            result = false;
        }
        return result;
    }
    /// <summary>
    /// Holds the define key that IsiOSCNDefine passes to SettingReader.HasDefine.
    /// </summary>
    private struct ChannelConst{
        public const string IOS_CN = "ios_cn";
    }
    /// <summary>
    /// 获取渠道支付服务器类
    /// </summary>
    public static BasePaymentWrapper PaymentWrapper {
        get {
            // Stays null for None, IOS, GooglePlay, Mycard, RUUC, TAPTAP and IOSCN, so callers
            // must handle a null wrapper on those channels.
            BasePaymentWrapper ret = null;
            switch (Channel) {
                case ChannelEnum.Amazon:
                    ret = AmazonIapAndroid.Instance;
                    break;
                case ChannelEnum.Samsung:
                    ret = SamsungIapAndroid.Instance;
                    break;
                case ChannelEnum.Onestore:
                    ret = OneStorePayAndroid.Instance;
                    break;
                case ChannelEnum.TORLAZO:
                    ret = TorlaZoIapAndroid.Instance;
                    break;
                case ChannelEnum.ALIPAY:
                    ret = AlipayAndroid.Instance;
                    break;
                case ChannelEnum.WECHAT:
                    ret = WechatPayAndroid.Instance;
                    break;
                case ChannelEnum.OFFICIAL:
                    // OFFICIAL gets the combined AlipayWechatAndroid wrapper, while ALIPAY and
                    // WECHAT each get their own single wrapper.
                    ret = AlipayWechatAndroid.Instance;
                    break;
            }
            return ret;
        }
    }
}
