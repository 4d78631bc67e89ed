// Stand-in for the Advanced C# Messenger (Unity wiki): Messenger, its table of message listeners. The game only
// clears it (MessengerHelper calls Cleanup as a level goes away).
using System;
using System.Collections.Generic;

public static class Messenger
{
    private static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void Cleanup()
    {
        eventTable.Clear();
    }
}
