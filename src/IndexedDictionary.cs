using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Map from int keys to objects that keeps insertion order, so entries can also be read by position.
/// Adding a key that is already present replaces its value in place.
/// </summary>
public class IndexedDictionary : IEnumerable<KeyValuePair<int, object>>
{
	private readonly Dictionary<int, object> values = new Dictionary<int, object>();
	private readonly List<int> keys = new List<int>();

	public void Add(int key, object value)
	{
		if (!values.ContainsKey(key))
			keys.Add(key);
		values[key] = value;
	}

	public bool ContainsKey(int key)
	{
		return values.ContainsKey(key);
	}

	public object this[int key]
	{
		get { return values[key]; }
	}

	public int Count
	{
		get { return keys.Count; }
	}

	/// <summary>
	/// Null when the index is outside the list.
	/// </summary>
	public object ElementAtIndex(int index)
	{
		if (index < 0 || index >= keys.Count)
			return null;
		return values[keys[index]];
	}

	/// <summary>
	/// Insertion position of the key, or -1.
	/// </summary>
	public int IndexOf(int key)
	{
		return keys.IndexOf(key);
	}

	public IEnumerator<KeyValuePair<int, object>> GetEnumerator()
	{
		foreach (int key in keys)
			yield return new KeyValuePair<int, object>(key, values[key]);
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
