/*
 * Keeps a single console object that maps typed command words to handlers, runs entered lines
 * against that map, and keeps a history that can be browsed. Awake enforces the single instance
 * and registers the built-in commands. Other code adds commands through AddToCommandDictionary and
 * submits text through EnterCommand, while PreviousCommand and NextCommand step an index through
 * the recorded lines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class DebugConsole : MonoBehaviour
{
#region Singleton
    private static DebugConsole _instance = null;
    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Debug.LogError("There should be only one DebugConsole object");
            // A second console destroys its own GameObject and registers nothing.
            Destroy(gameObject);
            return;
        }

        _instance = this;

        DebugMenu debugMenu = GetComponent<DebugMenu>();
        // -spi passes its first word to DebugMenu.AddEquipment, so it expects at least one
        // parameter.
        AddToCommandDictionary("-spi", (string[] parameters) => { debugMenu.AddEquipment(parameters[0]); }, null);

        AddToCommandDictionary("help", ShowCommands);
        AddToCommandDictionary("?", ShowCommands);
    }
    public static DebugConsole Instance
    {
        get
        {
            if (_instance == null)
            {
                // Logs an error but still returns null when accessed before Awake has run.
                Debug.LogError("DebugConsole hasn't been created yet.");
            }
            return _instance;
        }
    }

    /// <summary>
    /// Returns the entry at the index, then moves the index back. With history [a, b] just after
    /// entering b, successive calls give b, then a, then empty once the index is -1.
    /// </summary>
    public string PreviousCommand()
    {
        string command = String.Empty;
        if (commandHistoryIndex >= 0 && commandHistoryIndex < commandHistory.Count)
        {
            command = commandHistory[commandHistoryIndex];
            commandHistoryIndex--;
        }
        return command;
    }

    public string NextCommand()
    {
        string command = String.Empty;
        if (commandHistoryIndex < commandHistory.Count - 1)
        {
            commandHistoryIndex++;
            command = commandHistory[commandHistoryIndex];
        }
        return command;
    }

    /// <summary>
    /// The first action registered for a command is kept. Help text goes in with Dictionary.Add,
    /// which throws if the command already has help.
    /// </summary>
    public void AddToCommandDictionary(string command, Action<string[]> action, string help = null)
    {
        if (!commandDictionary.ContainsKey(command))
        {
            commandDictionary.Add(command, action);
        }
        if (!String.IsNullOrEmpty(help))
        {
            helpStrings.Add(command, help);
        }
    }
#endregion

#region Process commands
    List<string> commandHistory = new List<string>();
    int commandHistoryIndex = 0;

    Dictionary<string, Action<string[]>> commandDictionary = new Dictionary<string, Action<string[]>>();
    Dictionary<string, string> helpStrings = new Dictionary<string, string>();

    private string unParsedEntry;

    private void RecordEntry(string entry)
    {
        // Points the index at the entry being added, so PreviousCommand returns it first.
        commandHistoryIndex = commandHistory.Count;
        commandHistory.Add(entry);
    }

    public void EnterCommand(string entry)
    {
        unParsedEntry = entry;
        string entryCpy = entry.Trim();
        if (string.IsNullOrEmpty(entryCpy)) return;

        // History keeps the untrimmed text, while parsing uses the trimmed copy.
        RecordEntry(unParsedEntry);

        // Splitting on single spaces keeps empty words, so "-spi  5" gives parameters ["", "5"].
        // Unknown command words are still recorded in history but do nothing.
        string[] commands = entryCpy.Split(' ');
        if (commands.Length <= 0 || !commandDictionary.ContainsKey(commands[0]))
        {
            return;
        }
        
        string[] parameters = new string[commands.Length-1];
        for (int i = 1; i < commands.Length; i++)
        {
            parameters[i - 1] = commands[i];
        }
        commandDictionary[commands[0]].Invoke(parameters);
    }
#endregion

    void ShowCommands(string[] obj)
    {
        foreach(string cmd in commandDictionary.Keys)
        {
            if (helpStrings.ContainsKey(cmd))
            {
                continue;
            }
        }
    }
}
