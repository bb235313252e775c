using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A stack that keeps only the newest items: pushing onto a full stack drops the oldest.
/// Enumerates from the newest to the oldest.
/// </summary>
public class LimitedStack<T> : IEnumerable<T>
{
	LinkedList<T> items = new LinkedList<T>();
	int capacity;

	public LimitedStack(int capacity)
	{
		this.capacity = capacity;
	}

	public int Count
	{
		get { return items.Count; }
	}

	public void Push(T item)
	{
		items.AddFirst(item);
		if (items.Count > capacity)
		{
			items.RemoveLast();
		}
	}

	public T Pop()
	{
		T item = items.First.Value;
		items.RemoveFirst();
		return item;
	}

	public void Clear()
	{
		items.Clear();
	}

	public IEnumerator<T> GetEnumerator()
	{
		return items.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
