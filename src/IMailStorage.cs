/*
 * Mail storage that must be initialized and tracks the set of interacted usernames.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IMailStorage
{
    void Initialize();

	HashSet<string> InteractedUsernames ();

	void AddInteractedUsername(string name);
}
