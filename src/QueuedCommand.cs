/*
 * Serializable queued console command: its callback plus the argument strings.
 */
using System;

[Serializable]
internal struct QueuedCommand
{
	public Console.CommandCallback command;

	public string[] args;
}
