/*
 * Drives a sprite's frames from a text list of frame numbers. Start expands mAnimationList once
 * into an index buffer, and each Update maps elapsed clip time onto that buffer to pick the sprite
 * name or hide the sprite. Time starts at a random point in the clip. mLoop chooses between
 * wrapping around and holding on the last frame.
 */
using System;

using UnityEngine;

public class AdvancedFrameAnimator : MonoBehaviour
{
    public UISprite mTargetSprite = null;
    public string mFramePrefix = string.Empty;
    public int mZeroPadding = 3;

    public string mAnimationList = string.Empty;


    public float mClipDuration = 1f;
    public bool mLoop = true;

    private float _currentFrameIndex = 0;
    private int _currentFrame;

    /// <summary>
    /// Holds at most 255 expanded entries; _expandedFrameCount marks how many are filled.
    /// </summary>
    private int[] _expandedFrames = new int[255];
    private int _expandedFrameCount;
    public int ExpandedFrameCount
    {
        get
        {
            return _expandedFrameCount;
        }
        set
        {
            _expandedFrameCount = value;
        }
    }

    private void Start()
    {
        SubmitFrame(ref _expandedFrames);
        _currentFrameIndex = UnityEngine.Random.Range(0f, mClipDuration);
    }

    /// <summary>
    /// Removes spaces, splits on commas and appends each token after the current count. "a-b" adds
    /// every number from a to b in either direction, "*" adds -1 as a hidden frame, and anything
    /// else is parsed as one number. Example: "1-3, *, 5-4" yields 1,2,3,-1,5,4 and a count of 6.
    /// </summary>
    public void SubmitFrame(ref int[] frameArray)
    {
        string animationList = mAnimationList.Replace(" ", string.Empty);
        string[] indexList = animationList.Split(',');

        for (int i = 0; i < indexList.Length; ++i)
        {
            if (indexList[i].IndexOf("-") > -1)
            {
                string[] interval = indexList[i].Split('-');
                int start = int.Parse(interval[0]);
                int end = int.Parse(interval[1]);
                // Equal bounds take the descending branch and add a single frame.
                if (start < end)
                {
                    while (start <= end)
                    {
                        frameArray[_expandedFrameCount++] = start++;
                    }
                }
                else
                {
                    while (start >= end)
                    {
                        frameArray[_expandedFrameCount++] = start--;
                    }
                }
            }
            else if(indexList[i] == "*")
            {
                frameArray[_expandedFrameCount++] = -1;
            }
            else
            {
                frameArray[_expandedFrameCount++] = int.Parse(indexList[i]);
            }
        }
    }

    public void ResetAnimation()
    {
        _currentFrameIndex = 0;
    }
    private void Update()
    {
        if (mTargetSprite == null)
        {
            return;
        }

        // _currentFrameIndex holds elapsed seconds, not a slot; looping subtracts one duration,
        // otherwise time holds at mClipDuration.
        _currentFrameIndex += Time.deltaTime;
        if (mLoop)
        {
            if (_currentFrameIndex > mClipDuration)
            {
                _currentFrameIndex -= mClipDuration;
            }
        }
        else
        {
            if (_currentFrameIndex > mClipDuration)
            {
                _currentFrameIndex = mClipDuration;
            }
        }

        _currentFrame = (int)Utils.GraphLerp(0f, mClipDuration, 0f, _expandedFrameCount, _currentFrameIndex);
        // Keeps the slot inside the expanded list when the mapped value reaches or passes the
        // count.
        if (_expandedFrameCount > 0 && _currentFrame >= _expandedFrameCount)
        {
            _currentFrame = _expandedFrameCount - 1;
        }

        // A -1 entry from "*" hides the sprite's GameObject for that span instead of renaming it.
        if (_currentFrame < 0 || (_currentFrame < _expandedFrames.Length && _expandedFrames[_currentFrame] < 0))
        {
            mTargetSprite.gameObject.SetActive(false);
        }
        else
        {
            mTargetSprite.gameObject.SetActive(true);

            if (_currentFrame >= 0 && _currentFrame < _expandedFrames.Length)
            {
                mTargetSprite.spriteName = mFramePrefix + Utils.ZeroPad(_expandedFrames[_currentFrame], mZeroPadding);
            }
        }
    }
}
