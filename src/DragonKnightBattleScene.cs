using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dungeon's battle stage: on startup it shows and puts the fighters' models on its spots,
/// the player's side (morals) on the left ones and the enemies (evils) on the right ones, in the
/// order given; a fighter beyond the spots stays where it is. Shutdown hides the stage.
/// </summary>
public class DragonKnightBattleScene : MonoBehaviour
{
    public GameObject sceneRoot;
    public Transform[] moralPositions = new Transform[0];
    public Transform[] evilPositions = new Transform[0];

    public void Startup(Dictionary<long, RoundPlayer> morals, Dictionary<long, RoundPlayer> evils)
    {
        NGUITools.SetActive(sceneRoot, true);
        Place(morals, moralPositions);
        Place(evils, evilPositions);
    }

    public void Shutdown()
    {
        NGUITools.SetActive(sceneRoot, false);
    }

    private static void Place(Dictionary<long, RoundPlayer> players, Transform[] positions)
    {
        if (players == null)
            return;
        int index = 0;
        foreach (RoundPlayer player in players.Values)
        {
            if (index >= positions.Length)
                break;
            Transform spot = positions[index++];
            if (player == null || player.Receiver == null || spot == null)
                continue;
            Transform model = player.Receiver.transform;
            model.parent = spot;
            model.localPosition = Vector3.zero;
            model.localRotation = Quaternion.identity;
        }
    }
}
