namespace Chat
{
    /// <summary>
    /// The kinds of chat lines by their trace: a line a player typed carries no trace.
    /// </summary>
    public static class ChatMessageType
    {
        public const ChatTraceData.TraceType TYPE_CHAT = ChatTraceData.TraceType.Empty;
    }
}
