// Stand-in for the NGUI interface kit: UISlider, a progress bar the player can drag.
using UnityEngine;

public class UISlider : UIProgressBar
{
}
