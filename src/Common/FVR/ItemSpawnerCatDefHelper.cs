/*
 * Answers questions about the spawner category pages in IM.CatDef: which pages own a given tag,
 * and whether a page mode is defined.
 */
using System.Collections.Generic;
using System.Linq;
using FistVR;

namespace OtherLoader.Common.FVR;

internal static class ItemSpawnerCatDefHelper
{
	private static List<ItemSpawnerCategoryDefinitionsV2.SpawnerPage> Pages => IM.CatDef.Pages;

	/// <summary>
	/// Pages with null TagGroups are skipped, and a page is listed once even if several groups
	/// match.
	/// </summary>
	public static List<ItemSpawnerV2.PageMode> FindParentPagesForTag(string tag) =>
		Pages.Where(
			     page => page.TagGroups != null
			             && page.TagGroups.Any(group => group.Tag == tag)
		     )
		     .Select(page => page.Page)
		     .ToList();

	public static bool PageExists(ItemSpawnerV2.PageMode page) => Pages.Any(pageDef => pageDef.Page == page);
}
