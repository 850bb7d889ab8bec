using System.Collections.Generic;

namespace OtherLoader.Common;

#nullable enable

internal static class DictionaryExtensions
{
	/// <summary>
	/// Stores a new TValue when the key is missing and returns the stored instance, so changes to a
	/// reference type persist in the dictionary.
	/// </summary>
	public static TValue GetOrCreateDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
		where TValue : new()
	{
		if (!dictionary.ContainsKey(key))
			dictionary.Add(key, new TValue());
		return dictionary[key];
	}

	/// <summary>
	/// Adds <paramref name="value"/> to <paramref name="dictionary"/> if it doesn't already contain
	/// an item with the given <paramref name="key"/>.
	/// </summary>
	/// <returns><see langword="true"/> if <paramref name="value"/> was added to <paramref name="dictionary"/> with the given <paramref name="key"/>.</returns>
	public static bool AddIfUnique<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
	{
		// An existing value is kept and is never overwritten.
		if (dictionary.ContainsKey(key))
			return false;

		dictionary.Add(key, value);
		return true;
	}

	/// <summary>
	/// A missing key and a stored null both return null.
	/// </summary>
	public static TValue? GetValueOrNull<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
		where TValue : class
	{
		return dictionary.TryGetValue(key, out TValue value) ? value : null;
	}
	/// <summary>
	/// Returns null only for a missing key; a stored default struct is still returned.
	/// </summary>
	public static TValue? GetStructOrNull<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
		where TValue : struct
	{
		return dictionary.TryGetValue(key, out TValue value) ? value : null;
	}
}
