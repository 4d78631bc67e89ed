using UnityEngine;

/// <summary>
/// 加密无符号整数
/// </summary>
public class SecureUInt
{
	private uint mValue;
	private int mSeed;
	
	/// <summary>
	/// 构造函数
	/// </summary>
	public SecureUInt()
	{
	}
	
	/// <summary>
	/// 属性值val
	/// </summary>
	public uint val
	{
		get {
			// Unsigned arithmetic wraps, so adding and then subtracting the same offset gives back
			// the original value for any uint.
			return mValue - (uint)mSeed;
		}
		
		set {
			mSeed = Random.Range(0, 1000);
			mValue = value + (uint)mSeed;
		}
	}
}
