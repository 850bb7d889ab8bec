using System.Collections.Generic;

namespace OtherLoader.Common;

/// <summary>
/// Contains compares with Equals by a linear scan. ContainsNotNull returns false for a null value
/// without searching.
/// </summary>
internal static class ListExtensions
{
	/// <summary>
	/// Adds <paramref name="value"/> to <paramref name="list"/> if it doesn't already contain it.
	/// </summary>
	/// <returns><see langword="true"/> if <paramref name="value"/> was added to <paramref name="list"/></returns>
	public static bool AddIfUnique<T>(this List<T> list, T value)
	{
		// This is an O(n) check, so it is costly on large lists.
		if (list.Contains(value))
			return false;

		list.Add(value);
		return true;
	}

	/// <remarks><typeparamref name="T"/> must be a value type, so this should only be used for checking <see cref="System.Nullable{T}"/> types</remarks>
	public static bool ContainsNotNull<T>(this List<T> list, T? value) where T : struct =>
		value.HasValue && list.Contains(value.Value);
}
