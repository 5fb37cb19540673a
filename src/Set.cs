/*
 * Wraps a HashSet, so adding an item that is already there changes nothing, enumeration order is
 * unspecified, and Remove tells whether the item was present.
 */
using System.Collections;
using System.Collections.Generic;

//
// An unordered collection that holds each item once.
//

public class Set<T> : IEnumerable<T>
{
	private HashSet<T> mItems = new HashSet<T>();
	
	public int Count {
		get { return mItems.Count; }
	}
	
	public void Add(T item)
	{
		mItems.Add(item);
	}
	
	public bool Remove(T item)
	{
		return mItems.Remove(item);
	}
	
	/// <summary>
	/// The array must have room for Count items from index 0, or HashSet throws.
	/// </summary>
	public void CopyTo(T[] array)
	{
		mItems.CopyTo(array);
	}
	
	public IEnumerator<T> GetEnumerator()
	{
		return mItems.GetEnumerator();
	}
	
	IEnumerator IEnumerable.GetEnumerator()
	{
		return mItems.GetEnumerator();
	}
}
