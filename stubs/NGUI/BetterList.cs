// Stand-in for the NGUI interface kit: BetterList<T>, NGUI's growable array with a public size.
using System.Collections.Generic;

public class BetterList<T>
{
	T[] buffer;

	/// <summary>Number of items in use (the buffer may be larger).</summary>
	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public IEnumerator<T> GetEnumerator()
	{
		if (buffer == null) yield break;
		for (int i = 0; i < size; ++i) yield return buffer[i];
	}

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length)
		{
			T[] newList = new T[buffer == null ? 32 : System.Math.Max(buffer.Length << 1, 32)];
			if (buffer != null && size > 0) System.Array.Copy(buffer, newList, size);
			buffer = newList;
		}
		buffer[size++] = item;
	}

	/// <summary>Removes the last item and returns it (default when empty).</summary>
	public T Pop()
	{
		if (buffer != null && size != 0)
		{
			T val = buffer[--size];
			buffer[size] = default(T);
			return val;
		}
		return default(T);
	}

	/// <summary>Empties the list and keeps the buffer, as NGUI does, but drops the references it held.</summary>
	public void Clear()
	{
		if (buffer != null) System.Array.Clear(buffer, 0, size);
		size = 0;
	}
}
