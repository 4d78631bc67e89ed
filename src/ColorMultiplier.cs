/*
 * Scales the colour of a UISprite or UILabel on the same GameObject by a factor, always starting
 * from the colour captured in Start, so repeated calls do not compound. Start polls each frame
 * until either component exists, and MultiplyColor waits in the same way before applying.
 */
using UnityEngine;
using System.Collections;

public class ColorMultiplier : MonoBehaviour 
{
	private Color _originalColor;
	public float currentValue = 1.0f;
	
	private UISprite _sprite;
	private UILabel _label;
	
	private IEnumerator Start()
	{
		while(true)
		{
			_sprite = gameObject.GetComponent<UISprite>();
			_label = gameObject.GetComponent<UILabel>();
			
			if(_sprite != null || _label != null)
				break;
			
			yield return null;
		}
		
		if(_sprite != null)
		{
			_originalColor = _sprite.color;
		}

		if(_label != null)
		{
			// When both components are present, the label's colour overwrites the sprite's and
			// becomes the base for both.
			_originalColor = _label.color;
		}
	}
	
	public void MultiplyColor(float value)
	{
		StartCoroutine(_MultiplyColor(value));
	}
	
	private IEnumerator _MultiplyColor(float value)
	{
		while(true)
		{
			if(_sprite != null)
				break;
			if(_label != null)
				break;
			
			yield return null;
		}
		
		currentValue = value;
		
		if(_sprite != null)
		{
			_sprite.color = _originalColor * value;
		}
		
		if(_label != null)
		{
			_label.color = _originalColor * value;
		}
	}
}
