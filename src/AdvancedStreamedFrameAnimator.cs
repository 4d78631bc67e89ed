/*
 * Plays a frame animation on either a UITexture or a UISprite, driven by a text list of frame
 * numbers. Start expands that list into an integer array through SubmitFrame, picks a random
 * starting position, and loads a texture or sprite name for each number from mLoadStartFrame to
 * mLoadEndFrame. Update then moves a fractional position through the array at a rate set so one
 * pass takes mClipDuration seconds. Each entry either shows a loaded frame, hides the target (-1),
 * or starts a random pause (-2). ResetAnimation sends playback back to the first entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AdvancedStreamedFrameAnimator : MonoBehaviour 
{
	public	string							mFramePrefix = string.Empty;
	public 	int								mZeroPadding = 3;
	
	public	bool							isUITexture = false;		// USE UITEXTURE IF TRUE, INSTEAD OF UISPRITE
	public	UITexture						mTargetTexture;
	public	UISprite						mTargetSprite;
	
	public	int 							mLoadStartFrame = 1;
	public	int 							mLoadEndFrame 	= 3;
	public	string							mAnimationList	= string.Empty;
	public	float							mClipDuration	= 1.0f;
	public	bool							mLoop			= true;
	
	/// <summary>
	/// Fractional position in _expandedFrames; its whole part picks the entry to show.
	/// </summary>
	float									_currentFrameIndex;
	/// <summary>
	/// Seconds left to pause; Update skips advancing while this is above zero.
	/// </summary>
	float 									_waitDelay;
	int										_currentFrame;
	/// <summary>
	/// Holds at most 255 expanded entries, counting three for each delay token.
	/// </summary>
	int[]									_expandedFrames = new int[255];
	int 									_expandedFrameCount = 0;
	/// <summary>
	/// After Start, this holds list entries per second rather than frames per second.
	/// </summary>
	float									_clipFPS = 1.0f / 30.0f;
    List<Texture2D>							_resourceImages = new List<Texture2D>();
    List<string>                            _spriteNames = new List<string>();

    public int ExpandedFrameCount
    {
        get { return _expandedFrameCount; }
        set { _expandedFrameCount = value; }
    }
	
	// Use this for initialization
	void Start() 
	{
        SubmitFrame(ref _expandedFrames);
		int retryCount = 0;
		while(true)
		{
			if (++retryCount > 32)
			{
				D.error("Invalid animation data in gameObject {0}", new object[] { gameObject.name });
				break;
			}
			
			// Rejects a position whose entry or either of the two entries before it is negative,
			// so playback does not start on a marker or on the two delay numbers after a -2. After
			// 32 failed tries it logs an error and keeps the last pick.
			_currentFrameIndex = Utils.RndRange(0, _expandedFrameCount);
			if (_expandedFrames[(int)_currentFrameIndex] < 0)
				continue;
			
			if (_currentFrameIndex > 0 && _expandedFrames[(int)_currentFrameIndex-1] < 0)
				continue;
			
			if (_currentFrameIndex > 1 && _expandedFrames[(int)_currentFrameIndex-2] < 0)
				continue;
			
			break;
		}
		
		// Entry value 0 maps to mLoadStartFrame; with a start of 1, a value of 2 shows the name
		// built for number 3.
		for(int i = mLoadStartFrame; i <= mLoadEndFrame; i++) {

            if (isUITexture)
                _resourceImages.Add(AssetManager.Instance.HandyLoad(mFramePrefix + Utils.ZeroPad(i, mZeroPadding), null) as Texture2D);
            else
                _spriteNames.Add(mFramePrefix + Utils.ZeroPad(i, mZeroPadding));
		}
		
		// A zero clip duration makes this division yield infinity.
		_clipFPS = (float)_expandedFrameCount / mClipDuration;
	}

    public void ResetAnimation()
    {
        _currentFrameIndex = 0.0f;
    }
	
	// Update is called once per frame
	void Update() 
	{
        // Returns here when the target for the current mode is not assigned.
        if (isUITexture ? mTargetTexture == null : mTargetSprite == null) return;

		if ((_waitDelay -= Time.deltaTime) > 0.0f)
			return;		

		// Advances by deltaTime * count / mClipDuration list entries, e.g. 2s over 20 entries
		// at 60fps moves about 0.17 per update.
		_currentFrameIndex += Time.deltaTime * _clipFPS;
		if (mLoop)
		{
			if (_currentFrameIndex >= _expandedFrameCount)
				_currentFrameIndex = 0;
		}
		else
		{
			if (_currentFrameIndex >= _expandedFrameCount)
				_currentFrameIndex = _expandedFrameCount - 1;
		}
		
		// Keeps the whole index inside the array even if the position went negative or past its
		// end.
		_currentFrame = (int)_currentFrameIndex;
		if (_currentFrame < 0) _currentFrame = 0;
		if (_currentFrame >= _expandedFrames.Length) _currentFrame = _expandedFrames.Length - 1;
		
		int frame = _expandedFrames[_currentFrame];
		
		switch(frame)
		{
		case -1:	// '*' CHARACTER THAT INDICATE NO CHARACTER SHOULD BE SHOWN
			if (isUITexture)
			{
				mTargetTexture.gameObject.SetActive(false);
			} 
			else 
			{
				mTargetSprite.gameObject.SetActive(false);
			}
			break;
		case -2:	// ':' CHARACTER THAT INDICATE RANDOM DELAY OF CHARACTER, FOLLOW IMMEDIATELY BY 2 NUMBERS OF MINIMUM-MAXIMUM DELAY BETWEEN FRAME
			// Reads the two entries after the marker as the minimum and maximum in 30-per-second
			// frames; for example 2:6 gives a pause between about 0.07 and 0.2 seconds.
			float minDelay = _expandedFrames[++_currentFrame];
			float maxDelay = _expandedFrames[++_currentFrame];			
			_waitDelay = Utils.RndRange(minDelay, maxDelay);
			
			// CALCULATION FOR FRAME IN TERMS OF SECONDS.
			_waitDelay /= 30.0f;

			// FORCE TO SKIP THIS FRAME AUTOMATICALLY
			_currentFrameIndex = _currentFrameIndex + 3;
			break;
		default:
			if (isUITexture)
			{
				mTargetTexture.gameObject.SetActive(true);
				
				// A value past the loaded frames keeps the previous image but still shows the
				// target.
				if (frame < _resourceImages.Count)
					mTargetTexture.mainTexture = _resourceImages[frame];
			} 
			else 
			{
				mTargetSprite.gameObject.SetActive(true);
                
                if (frame < _spriteNames.Count)
					mTargetSprite.spriteName = _spriteNames[frame];
			}
			break;
		}
	}
	
	public void SubmitFrame(ref int[] frameArray)
	{
		// Tokens are comma-separated with spaces ignored; "5-2" gives 5,4,3,2, "2:6" gives -2,2,6,
		// and "*" gives -1. New entries go after any already counted.
		String frames = mAnimationList.Replace(" ", string.Empty);
		String[] splittedFrames = frames.Split(",".ToCharArray());
		for(int i = 0; i < splittedFrames.Length; i++)
		{
			if (splittedFrames[i].IndexOf("-") > -1)
			{
				String[] frameRanges = splittedFrames[i].Split("-".ToCharArray());
				int startRange = int.Parse(frameRanges[0]);
				int endRange = int.Parse(frameRanges[1]);
				
				if (startRange < endRange)
				{
					while(startRange <= endRange)
						frameArray[_expandedFrameCount++] = startRange++;
				}
				else
				{
					while(startRange >= endRange)
						frameArray[_expandedFrameCount++] = startRange--;
				}
			}
			else if (splittedFrames[i].IndexOf(":") > -1)
			{
				// RANDOM DELAY CHARACTER RECOGNITION
				String[] randomDelays = splittedFrames[i].Split(":".ToCharArray());
				int minDelay = int.Parse(randomDelays[0]);
				int maxDelay = int.Parse(randomDelays[1]);
				
				frameArray[_expandedFrameCount++] = -2;
				frameArray[_expandedFrameCount++] = minDelay;
				frameArray[_expandedFrameCount++] = maxDelay;
			}
			else if (splittedFrames[i] == "*")
				frameArray[_expandedFrameCount++] = -1;
			else 
				frameArray[_expandedFrameCount++] = int.Parse(splittedFrames[i]);
		}
	}
}
