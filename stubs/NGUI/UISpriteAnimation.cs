// Stand-in for the NGUI interface kit: UISpriteAnimation, which flips the sprite on its object through the atlas sprites sharing a name prefix.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] protected int mFPS = 30;
	[SerializeField] protected string mPrefix = "";
	[SerializeField] protected bool mLoop = true;

	[System.NonSerialized] UISprite mSprite;
	[System.NonSerialized] List<string> mSpriteNames = new List<string>();
	[System.NonSerialized] float mDelta = 0f;
	[System.NonSerialized] int mIndex = 0;
	[System.NonSerialized] bool mActive = true;

	/// <summary>Whether it is running: it stops at the last frame when it does not loop.</summary>
	public bool isPlaying { get { return mActive; } }

	void Start() { RebuildSpriteList(); }

	public void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite != null && mSprite.atlas != null) mSpriteNames = mSprite.atlas.GetListOfSprites(mPrefix);
	}

	void Update()
	{
		if (!mActive || mSpriteNames.Count < 2 || mFPS <= 0) return;
		mDelta += Mathf.Min(1f, Time.unscaledDeltaTime);
		float rate = 1f / mFPS;
		while (rate < mDelta)
		{
			mDelta = rate > 0f ? mDelta - rate : 0f;
			if (++mIndex >= mSpriteNames.Count)
			{
				mIndex = 0;
				mActive = mLoop;
			}
			if (mActive) mSprite.spriteName = mSpriteNames[mIndex];
		}
	}

	public void Play() { mActive = true; }

	/// <summary>Back to the first frame, running.</summary>
	public void ResetToBeginning()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		if (mSprite != null && mSpriteNames.Count > 0) mSprite.spriteName = mSpriteNames[mIndex];
	}
}
