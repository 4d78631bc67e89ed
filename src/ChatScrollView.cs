/*
 * Shows a chat channel's messages as a scrolling column of ChatBar objects, with bars only for
 * messages near the visible window. barList holds Nodes from oldest at the head to newest at the
 * tail, each pairing a bar with its message index and measured height. OnFrame runs whenever the
 * panel clip moves: it adds neighbours at either end and returns bars that leave the window to a
 * queue pool. SetMessageBottom rebuilds the column around one message, the newest by default, and
 * RefreshMessageAt rebuilds it around one bar kept in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;

using UnityEngine;

public class ChatScrollView : MonoBehaviour
{
    /// <summary>
    /// Layout record for one displayed message. top and bottom are edges taken from the bar's local
    /// y: with y = 0 and height 200, top is 46 and bottom is 0 - 200 + 46 = -154.
    /// </summary>
    public class Node {
        public const float HEIGHT_TOP   =  46f;
        public const float HEIGHT_ORG   = 148f;
        public const float HEIGHT_GAP   =  20f;

        public float height;
        public ChatBar chatBar;

        private int _messageIndex;
        public int messageIndex {
            get { return _messageIndex; }
            // Also pushes the index into chatBar, so chatBar must be assigned first, as the
            // initializer in SetNode does.
            set {
                _messageIndex = value;
                chatBar.index = _messageIndex;
            }
        }
        public float top {
            get { return chatBar.transform.localPosition.y + HEIGHT_TOP; }
        }
        public float bottom {
            get { return chatBar.transform.localPosition.y - height + HEIGHT_TOP; }
        }
    }
    
    public UIPanel panel;
    public UIScrollView scrollView;
    
    private Chat.ChatChannel _channel;
    public Chat.ChatChannel channel {
        get {
            return _channel;
        }
        // A new or null channel drops all bars. Any non-null channel, even the current one, is
        // then rebuilt at its newest message.
        set {
            if (value == null || value != _channel) {
                // clear bars
                ClearBars();
                _channel = value;
            }

            if (_channel != null) {
                SetMessageBottom();
            }
        }
    }

    [HideInInspector]
    private Queue<ChatBar> objPool = new Queue<ChatBar>();

    public ChatBar orgObj;
    public UILabel calcLabel;
    public Action<Chat.ChatMessage> onPortaitClick;

    public Transform barRoot;

    [HideInInspector]
    private LinkedList<Node> barList = new LinkedList<Node>();

    /// <summary>
    /// Edges of the area kept filled, offset by this object's local y: at y = 300, displayTop is
    /// 200 and displayBottom is -1300.
    /// </summary>
    private float displayTop {
        get {
            return 500f - transform.localPosition.y;
        }
    }
    private float displayBottom {
        get {
            return -1000f - transform.localPosition.y;
        }
    }

    public float displayRange   = 10f;
    /// <summary>
    /// True when fewer than three messages follow the last displayed bar, or when there is no
    /// channel or no bar. With 50 messages and the tail at index 48, 50 - 48 = 2, so true.
    /// </summary>
    public bool atBottom
    {
        get
        {
            if (_channel != null && barList.Count > 0)
            {
                return (_channel.messages.Count - barList.Last.Value.messageIndex < 3);
            }
            return true;
        }
    }

    /// <summary>
    /// Hooks the clip-move callback that drives OnFrame and subscribes OnMod, which OnDestroy
    /// removes.
    /// </summary>
    public void Awake()
    {
        scrollView.GetComponent<UIPanel>().onClipMove = OnMove;
        MessageHub.inst.GetPortByAction("Player:mod").AddEvent(OnMod);
    }

    public void OnDestroy()
    {
        MessageHub.inst.GetPortByAction("Player:mod").RemoveEvent(OnMod);
    }

    /// <summary>
    /// Only bars in barList are released; pooled bars are left as they are.
    /// </summary>
    public void Release()
    {
        foreach (Node node in barList)
        {
            node.chatBar.Release();
        }
    }

    public void OnPortaitClick(Chat.ChatMessage message)
    {
        if (onPortaitClick != null)
        {
            onPortaitClick(message);
        }
    }

    public void Update()
    {
    }
	
    /// <summary>
    /// Rebuilds the column around that message so its height is measured again at its current
    /// position.
    /// </summary>
    public void OnTranslateEnd(int index)
    {
        RefreshMessageAt(index);
    }

    public void OnFrame()
    {
        if (barList.Count > 0) {
            Node topNode    = barList.First.Value;
            Node bottomNode = barList.Last.Value;

            // Fill upward while the top edge sits below displayTop + 10 and older messages exist.
            // Each earlier message goes above, raised by its own height plus the gap: with the
            // head at y 0 and a new height of 200, the new bar lands at y 220.
            while (topNode.top < displayTop + 10f && topNode.messageIndex > 0)
            {
                Node n = SetNode(topNode.messageIndex - 1);

                if (n != null)
                {
                    n.chatBar.transform.localPosition = new Vector3(
                        0f,
                        topNode.chatBar.transform.localPosition.y + n.height + Node.HEIGHT_GAP,
                        0f);

                    barList.AddFirst(n);

                    topNode = barList.First.Value;
                    bottomNode = barList.Last.Value;
                }
            }

            // Trim the head once its bottom edge is more than 30 above displayTop. Together with
            // the fill margin of 10, this leaves a 20-unit band where a bar is neither added nor
            // trimmed.
            while (barList.Count > 0 && topNode.bottom > displayTop + 10f + 20f) {
                barList.RemoveFirst();
                Enqueue(topNode.chatBar);

                if (barList.Count > 0)
                {
                    topNode = barList.First.Value;
                    bottomNode = barList.Last.Value;
                }
            }


            int tempMessageIndex = 0;
            // Fill downward, placing each next message at the tail's y minus the tail's height and
            // the gap. tempMessageIndex ends up as the highest index requested, because the
            // post-increment inside Max is overwritten. The loop therefore stops once the last
            // message is reached: with 10 messages and the tail at 8, message 9 is added, and then
            // temp = 9 ends the loop.
            while (bottomNode.bottom > displayBottom - 10f && tempMessageIndex < channel.messages.Count - 1)
            {
                tempMessageIndex = Mathf.Max(tempMessageIndex++, bottomNode.messageIndex + 1);

                Node n = SetNode(bottomNode.messageIndex + 1);

                if (n != null)
                {
                    n.chatBar.transform.localPosition = new Vector3(
                        0f,
                        bottomNode.chatBar.transform.localPosition.y - bottomNode.height - Node.HEIGHT_GAP,
                        0f);
                    barList.AddLast(n);

                    topNode = barList.First.Value;
                    bottomNode = barList.Last.Value;
                }
            }

            // Trim the tail once its top edge is more than 30 below displayBottom.
            while (barList.Count > 0 && bottomNode.top < displayBottom - 10f - 20f) {
                barList.RemoveLast();
                Enqueue(bottomNode.chatBar);

                if (barList.Count > 0)
                {
                    topNode = barList.First.Value;
                    bottomNode = barList.Last.Value;
                }
            }
		}

        // If trimming left no bars, rebuild at the newest message, but not while the view is being
        // dragged.
        if (barList.Count <= 0 && !scrollView.isDragging && channel != null && channel.messages.Count > 0) {
            SetMessageBottom(channel.messages.Count - 1);
        }
    }

    public void RefreshMessageAt(int index = -1)
    {
        if (index < 0)
        {
            SetMessageBottom();
        }
        else
        {
            // Stays Vector3.zero when the message has no visible bar, so the rebuilt bar then sits
            // at the origin.
            Vector3 pos = Vector3.zero;
            foreach (Node node in barList)
            {
                if (node.messageIndex == index)
                {
                    pos = node.chatBar.transform.localPosition;
                }
            }
            ClearBars();

            Node n = SetNode(index);
            if (n != null) {
                n.chatBar.transform.localPosition = pos;
                barList.AddFirst(n);
            }
        }

        OnFrame();
    }

    public void SetMessageBottom(int index = -1) {
        if (channel == null)
        {
            return;
        }
        if (index < 0) {
            index = channel.messages.Count - 1;
        }

        ClearBars();
        // Stacks up to five messages ending at index, placing that message at y 0 and each older
        // one above the previous head; for example, index 9 builds 9 down to 5.
        for (int i = index; i >= 0 && ((index - i) < 5); --i) {
            Node n = SetNode(i);

            if (n != null) {
                if (barList.Count <= 0) {
                    n.chatBar.transform.localPosition = new Vector3(
                        0f,
                        0f,
                        0f);
                } else {
                    n.chatBar.transform.localPosition = new Vector3(
                        0f,
                        barList.First.Value.chatBar.transform.localPosition.y + n.height + Node.HEIGHT_GAP,
                        0f);
                }

                barList.AddFirst(n);
            }
        }

        // Resets the scroll view and its drag amount, then updates the panel for the new column.
        scrollView.ResetPosition();
        scrollView.SetDragAmount(0.5f, 1f, false);
        scrollView.panel.Update();
    }

    private Node SetNode(int messageIndex) {
        // Returns null for an index outside the channel's messages; every caller skips null nodes.
        if (messageIndex >= 0 && messageIndex < channel.messages.Count) {
            Chat.ChatMessage message = channel.messages[messageIndex];

            return new Node() {
                chatBar = SetChatBar(message), 
                height = GetHeight(message), 
                messageIndex = messageIndex
            };
        }

        return null;
    }

    private void ClearBars() {
        foreach (Node node in barList) {
            Enqueue(node.chatBar);
        }

        barList.Clear();
    }

    /// <summary>
    /// Measures height by putting the text into the hidden calcLabel and adding HEIGHT_ORG to the
    /// label's height. The listed trace types are measured with a trailing newline, and NoDefined
    /// messages with a localized placeholder instead of their text.
    /// </summary>
    private float GetHeight(Chat.ChatMessage message) {
        if (message.traceData.isSpeaker) {
            calcLabel.text = message.text;
        } else {
            if (message.traceData.type == ChatTraceData.TraceType.MapPosition) {
                calcLabel.text = message.text;
            } else if (message.traceData.type == ChatTraceData.TraceType.NoDefined) {
                calcLabel.text = Utils.XLAT("old_version_cannot_do_this_description");
            } else {
                switch (message.traceData.type)
                {
                    case ChatTraceData.TraceType.WarReport_Attack:
                    case ChatTraceData.TraceType.WarReport_BeAttack:
                    case ChatTraceData.TraceType.WarReport_Rally:
                    case ChatTraceData.TraceType.WarReport_BeRally:
                    case ChatTraceData.TraceType.WarReport_Scout:
                    case ChatTraceData.TraceType.Forge:
                    case ChatTraceData.TraceType.CasinoCard:
                    case ChatTraceData.TraceType.Rally:
                    case ChatTraceData.TraceType.Bookmark:
                    case ChatTraceData.TraceType.EquimentEnhance:
                    case ChatTraceData.TraceType.MagicReport_Attack:
                    case ChatTraceData.TraceType.MagicReport_BeAttack:
                    case ChatTraceData.TraceType.ForgeDK:
                    case ChatTraceData.TraceType.EquimentEnhanceDK:
                        calcLabel.text = string.Format("{0}\n", message.text);
                        break;
                    default:
                        calcLabel.text = string.Format("{0}", message.text);
                        break;
                }
            }
        }

        return calcLabel.height + Node.HEIGHT_ORG;
    }

    private ChatBar SetChatBar(Chat.ChatMessage message) {
        ChatBar bar = Dequeue();
        bar.gameObject.SetActive(true);

        bar.Reset();
        bar.SetInfo(message);
        bar.onTranslateEnd = OnTranslateEnd;
        bar.onPortaitClick = OnPortaitClick;

        return bar;
    }

    /// <summary>
    /// Reuses a pooled bar when there is one; otherwise clones orgObj under barRoot.
    /// </summary>
    private ChatBar Dequeue() {
        if (objPool.Count > 0) {
            return objPool.Dequeue();
        } else {
            GameObject go = NGUITools.AddChild(barRoot.gameObject, orgObj.gameObject);
            return go.GetComponent<ChatBar>();
        }
    }

    /// <summary>
    /// Pooled bars are deactivated; SetChatBar activates and resets them when they are reused.
    /// </summary>
    private void Enqueue(ChatBar bar) {
        bar.gameObject.SetActive(false);
        objPool.Enqueue(bar);
    }

    void OnMove(UIPanel panel) {
        OnFrame();
    }

    /// <summary>
    /// Refilters the channel's messages and rebuilds at the newest one; without a channel,
    /// SetMessageBottom returns at once.
    /// </summary>
    void OnMod(object orgSrc)
    {
        if (channel != null)
        {
            channel.FilterMessage();
        }
        SetMessageBottom();
    }
}
