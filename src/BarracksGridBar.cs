/*
 * Enables the first value sprites and disables the rest, so zero or less hides all of them.
 */
using UnityEngine;

public class BarracksGridBar : MonoBehaviour {
    
    public UISprite[] sprites;

    public void SetValue(int value)
    {
        for(int i=0;i< sprites.Length; i++)
        {
            if(i < value)
            {
                sprites[i].enabled = true;
            }
            else
            {
                sprites[i].enabled = false;
            }
        }
    }
}
