using System;
using UnityEngine;

/// <summary>
/// One chat line in the chat dialog (ChatScrollView pools them): the sender's portrait, name and
/// VIP level, the text, the time sent, and the line's attachment, which a click opens. The bar
/// follows its line's translation and tells the view when it ends.
/// </summary>
public class ChatBar : MonoBehaviour
{
    public UITexture portrait;
    public UILabel nameLabel;
    public UILabel vipLabel;
    public UILabel textLabel;
    public UILabel timeLabel;

    /// <summary>
    /// The line's index in its channel.
    /// </summary>
    [NonSerialized]
    public int index;

    public Action<int> onTranslateEnd;
    public Action<Chat.ChatMessage> onPortaitClick;

    private Chat.ChatMessage _message;

    public void SetInfo(Chat.ChatMessage message)
    {
        _message = message;
        if (_message == null)
            return;
        _message.onTranslateEnd += OnTranslateEnd;
        nameLabel.text = _message.fullName;
        vipLabel.text = _message.senderVipLevel > 0 ? "VIP " + _message.senderVipLevel : string.Empty;
        textLabel.text = _message.text;
        timeLabel.text = Utils.FormatTimeForMail(_message.sendTime);
        CustomIconLoader.Instance.requestCustomIcon(portrait, DB.UserData.GetPortraitIconPath(_message.senderIcon), _message.senderCustomIconUrl);
        EmojiManager.Instance.ProcessEmojiLabel(textLabel);
    }

    /// <summary>
    /// Lets go of the line shown before, so the bar can show another.
    /// </summary>
    public void Reset()
    {
        if (_message != null)
            _message.onTranslateEnd -= OnTranslateEnd;
        _message = null;
        nameLabel.text = string.Empty;
        vipLabel.text = string.Empty;
        textLabel.text = string.Empty;
        timeLabel.text = string.Empty;
    }

    public void Release()
    {
        Reset();
        BuilderFactory.Instance.Release(portrait);
    }

    public void OnPortaitClick()
    {
        if (onPortaitClick != null && _message != null)
            onPortaitClick(_message);
    }

    public void OnMessageClick()
    {
        if (_message != null)
            ChatMessageManager.OnChatMessageClick(_message.traceData);
    }

    public void OnTranslateClick()
    {
        if (_message != null && !string.IsNullOrEmpty(_message.translateText))
            _message.showTranslated = !_message.showTranslated;
    }

    private void OnTranslateEnd()
    {
        if (onTranslateEnd != null)
            onTranslateEnd(index);
    }
}
