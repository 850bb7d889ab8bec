/*
 * String helpers for formatting a type name with property values, joining sequences, removing the
 * first ordinal match and empty checks.
 */
using System.Collections.Generic;
using System.Linq;

namespace OtherLoader.Common;

internal static class StringUtils
{
	/// <summary>
	/// A string is itself an IEnumerable&lt;char&gt;, so this branch prints it whole instead of
	/// joining its characters with commas.
	/// </summary>
	public static string FormatTypeProperties<T>(string nameOfType, params IEnumerable<T> properties) =>
		properties is string
			? $"{nameOfType}({properties})"
			: nameOfType + "(" + properties.JoinToString() + ")";

	/// <summary>
	/// Null elements become null strings, which string.Join writes as empty.
	/// </summary>
	public static string JoinToString<T>(this IEnumerable<T> values, string separator = ", ") =>
		string.Join(separator, values.Select(element => element?.ToString()).ToArray());

	public static string RemoveFirstOccurenceOf(string input, string toRemove)
	{
		int index = input.IndexOf(toRemove, System.StringComparison.Ordinal);
		// Example: removing "ab" from "xabyab" gives "xyab".
		return index < 0 ? input : input.Remove(index, toRemove.Length);
	}

	public static bool IsNullOrEmpty(this string? value) => string.IsNullOrEmpty(value);
	public static bool IsEmpty(this string value) => value.Length == 0;
}
