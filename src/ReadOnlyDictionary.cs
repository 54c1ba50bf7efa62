/*
 * Wraps a Dictionary so holders can only count, look up, test keys and enumerate it, with no
 * member to add or remove.
 */
using System.Collections;
using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// A dictionary that its holders can read but not change.
	/// </summary>
	public class ReadOnlyDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
	{
		private readonly Dictionary<TKey, TValue> _dictionary;

		public ReadOnlyDictionary()
		{
			_dictionary = new Dictionary<TKey, TValue>();
		}

		public ReadOnlyDictionary(Dictionary<TKey, TValue> dictionary)
		{
			// The dictionary passed in is kept, not copied, so changes made through its other
			// holders show here.
			_dictionary = dictionary;
		}

		public int Count { get { return _dictionary.Count; } }

		/// <summary>
		/// A missing key throws KeyNotFoundException, so ContainsKey should be checked first.
		/// </summary>
		public TValue this[TKey key] { get { return _dictionary[key]; } }

		public bool ContainsKey(TKey key)
		{
			return _dictionary.ContainsKey(key);
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return _dictionary.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
