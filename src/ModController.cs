/*
 * Holds a static callback that receives the locale a user picks.
 */
using UnityEngine;
using UI;

public class ModController
{
	public static System.Action<string> OnLanguageSelect;	
}
