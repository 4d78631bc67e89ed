using UnityEngine;

/// <summary>
/// Scene UI status bar whose shown code adds nothing to SceneUI.
/// </summary>
public class StatusBar : SceneUI 
{
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
