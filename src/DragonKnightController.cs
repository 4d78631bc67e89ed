/*
 * Holds scene references to the maze HUD, battle scene, battle HUD and battle audio, reached
 * through DragonKnightSystem.Controller.
 */
using UnityEngine;


public class DragonKnightController : MonoBehaviour 
{

    public DragonKnightMazeHud RoomHud;
    public DragonKnightBattleScene BattleScene;
    public DragonKnightBattleHud BattleHud;
    public AudioPlayer BattleAudio;
	
}
