/*
 * Moves one announcement label leftward each frame, starting from x = DEFAULT_SPEED. It fires
 * onMoveIn once x drops below minus the text width, and onMoveOut once x drops below minus (text
 * width plus background width). Display must run first to set those thresholds.
 */
using UnityEngine;
using System;

public class SystemAnnouncementItem : MonoBehaviour {
	
	public const float DEFAULT_SPEED = 300f;
	
	private long id;
	public UILabel LB_text;
	
	public Action<long> onMoveOut;
	public Action<long> onMoveIn;
	
	public string text{
		set{
			LB_text.text = value;
		}
	}
	
	//内部数据
    private 	 int 		textLength;
	[HideInInspector]
	private float speed = DEFAULT_SPEED;//位移速度
	
	/// <summary>
	/// These latches make each callback fire only once, even as x keeps falling.
	/// </summary>
	private bool isAllMoveIn = false;
	private bool isAllMoveOut = false;
	
	private int displayAllPos;
	private int moveOutPos;

	private Vector3 locPos = Vector3.zero;
	
	public void AllMoveOut()
	{
		isAllMoveOut = true;
		
		if(onMoveOut != null)
			onMoveOut(id);
	}
	
	public void AllMoveIn()
	{
		isAllMoveIn = true;
		
		if(onMoveIn != null)
			onMoveIn(id);
	}
	
	//API
	public void Display(long inId, string message, int backgroundLength, float inSpeed = DEFAULT_SPEED)
	{
		id = inId;
		this.text = message;
		speed = inSpeed;
		
		textLength = LB_text.width;
		
		locPos = Vector3.zero;
		locPos.x = DEFAULT_SPEED;
		
		// With text width 200, background 800 and speed 200, x starts at 300. onMoveIn fires after
		// 500 units (2.5 s), and onMoveOut fires below -1000, after 6.5 s.
		displayAllPos = -textLength;
		moveOutPos = -textLength - backgroundLength;
	}
	
	void UpdatePos()
	{
		locPos.x -= speed * Time.deltaTime;
		
		if(!isAllMoveIn && locPos.x < displayAllPos)
		{
			AllMoveIn();
		}
		
		if(!isAllMoveOut && locPos.x < moveOutPos)
		{
			AllMoveOut();
		}
		
		transform.localPosition = locPos;
	}

	public void Release()
	{
		Destroy(gameObject);
	}
	
	public void Update () 
	{
		UpdatePos();
	}
}
