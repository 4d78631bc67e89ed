using UnityEngine;

/// <summary>
/// 加密整数
/// </summary>
public class SecureInt
{
	private int mValue;
	private int mSeed;
		
	/// <summary>
	/// 构造函数
	/// </summary>
    public SecureInt()
	{
	}
	/// <summary>
	/// 属性值val
	/// </summary>
    public int val
	{
		get {
			// Subtracts the offset stored with the value. An instance never set reads 0.
			return mValue - mSeed;
		}
		
		set {
			// The integer Random.Range excludes the max, so the offset is 0..999. A new offset is
			// drawn on every set.
			mSeed = Random.Range(0, 1000);
			mValue = value + mSeed;
		}
	}
}
