/*
 * Builds a list from the arguments, dropping nulls and keeping order.
 */
using System.Collections.Generic;
using System.Linq;

namespace OtherLoader.Common;

internal static class ListUtils
{
	public static List<T> ListOfNotNull<T>(params T?[] items) where T : class => items.OfType<T>().ToList();
}
