using System;
using System.Collections.Generic;
using System.Linq;
using FistVR;
using OtherLoader.Common.FVR;
using UnityEngine;
using UnityEngine.UI;

namespace OtherLoader.ItemSpawner.CustomCategories;

/// <summary>
/// Draws the loaded items on the spawner's simple-mode tiles, a page at a time. The root holds a
/// folder for each group that has items, by each item's main object, and a folder holds its items.
/// </summary>
internal class CustomCategoriesController : MonoBehaviour
{
	private static readonly (string Name, Func<FVRObject, bool> Holds)[] Folders =
	[
		("Firearms", FVRObjectExtensions.IsFirearm),
		("Ammo", FVRObjectExtensions.IsAmmo),
		("Attachments", FVRObjectExtensions.IsAttachment),
		("Explosives", FVRObjectExtensions.IsExplosive),
		("Melee", FVRObjectExtensions.IsMelee),
		("Misc", FVRObjectExtensions.IsMisc),
	];

	private ItemSpawnerV2 _itemSpawner = null!;
	/// <summary>
	/// The index of the open folder, or null at the root.
	/// </summary>
	private int? _openFolder;
	private int _page;

	public bool IsCustomCategoryModeActive { get; private set; }

	private int TilesPerPage => _itemSpawner.SimpleTiles.Count;

	public void Initialize(ItemSpawnerV2 itemSpawner, GameObject customCategoriesButton) => _itemSpawner = itemSpawner;

	public void EnableCustomCategoryMode()
	{
		IsCustomCategoryModeActive = true;
		OpenFolder(null);
	}

	public void DisableCustomCategoryMode()
	{
		IsCustomCategoryModeActive = false;
		_itemSpawner.RedrawSimpleCanvas();
	}

	/// <summary>
	/// The tiles reflect the items loaded when they are drawn.
	/// </summary>
	public void RedrawCustomTiles()
	{
		List<(string Label, Action Click)> entries = CurrentEntries();
		for (int i = 0; i < TilesPerPage; i++)
		{
			int index = _page * TilesPerPage + i;
			GameObject tile = _itemSpawner.SimpleTiles[i];
			tile.SetActive(index < entries.Count);
			if (index < entries.Count)
				tile.GetComponentInChildren<Text>()!.text = entries[index].Label;
		}
	}

	public void HandleClickOnTile(int i)
	{
		List<(string Label, Action Click)> entries = CurrentEntries();
		int index = _page * TilesPerPage + i;
		if (index < entries.Count)
			entries[index].Click();
	}

	/// <summary>
	/// At the root, going back leaves custom category mode.
	/// </summary>
	public void GoToParentCategory()
	{
		if (_openFolder == null)
			DisableCustomCategoryMode();
		else
			OpenFolder(null);
	}

	public void GoToNextPage()
	{
		if ((_page + 1) * TilesPerPage < CurrentEntries().Count)
			_page++;
		RedrawCustomTiles();
	}

	public void GoToPreviousPage()
	{
		if (_page > 0)
			_page--;
		RedrawCustomTiles();
	}

	private void OpenFolder(int? folder)
	{
		_openFolder = folder;
		_page = 0;
		RedrawCustomTiles();
	}

	private List<(string Label, Action Click)> CurrentEntries() => _openFolder is int folder
		? ItemsIn(folder).Select(item => (item.DisplayName, (Action)(() => _itemSpawner.SelectedID = item.ItemID))).ToList()
		: Enumerable.Range(0, Folders.Length)
		            .Where(f => ItemsIn(f).Count > 0)
		            .Select(f => (Folders[f].Name, (Action)(() => OpenFolder(f))))
		            .ToList();

	private static List<ItemSpawnerID> ItemsIn(int folder) =>
		IM.SpawnerIDs.Values.Where(item => item.MainObject != null && Folders[folder].Holds(item.MainObject)).ToList();
}
