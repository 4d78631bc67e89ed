/// <summary>
/// A stack-like pool: Allocate pops the most recently released T, or creates one with new T() when
/// the pool is empty.
/// </summary>
public class ObjectPool<T> where T : class, new()
{
	BetterList<T>		m_Pool;

	public ObjectPool()
	{
		m_Pool = new BetterList<T>();
	}

	public T Allocate()
	{
		if (m_Pool.size > 0)
			return m_Pool.Pop();
		return new T();
	}

	public void Release(T o)
	{
		m_Pool.Add(o);
	}
	
	public void Clear()
	{
		m_Pool.Clear();
	}
}
