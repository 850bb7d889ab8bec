/*
 * Drives the loader through the host's frame loop, scene loads and button clicks, and checks what
 * it leaves in the config file, the log, the item dictionaries and the scene's objects. Each test
 * starts from the state the constructor's frames leave. That state is static and shared by all
 * tests, so a test that switches a setting sets it back, and a test that starts a load runs frames
 * until it ends, so later tests see the defaults and an idle loader. Click fires a button's
 * listeners directly, and ShownTiles reads the visible tile labels of an item spawner.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using BepInEx.Logging;
using FistVR;
using HarmonyLib;
using ModularWorkshop;
using OtherLoader;
using OtherLoader.AssetLoading;
using OtherLoader.Hotloading;
using OtherLoader.ItemSpawner;
using OtherLoader.ItemSpawner.CustomCategories;
using OtherLoader.Logging;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests;

public class PluginTests
{
	/// <summary>
	/// Line of slashes that frames the issue report in the log; its absence shows that no issue was
	/// reported.
	/// </summary>
	private const string Framing = "////////////////////////////////////////////////////////////////////////////////";

	/// <summary>
	/// Every test runs in the plug-in as the host started it.
	/// </summary>
	public PluginTests() => Host.RunFrames();

	[Fact]
	public void Start_BindsTheSettings_ClearsOrphanedEntries_AndAppliesThePatches()
	{
		string config = File.ReadAllText(Host.ConfigPath);
		Assert.Contains("ColoredLogs = True", config);
		Assert.Contains("WarnAboutDetectedIssues = ", config);
		Assert.Contains("PreventSelectingModTagsFromHeldObject = True", config);
		// No entry named RemovedSetting may remain in the file once Bind has cleared orphaned
		// entries.
		Assert.DoesNotContain("RemovedSetting", config);
		// Counts the methods patched by any Harmony instance in the process, so adding or removing
		// a patch changes the expected nine.
		Assert.Equal(9, Harmony.GetAllPatchedMethods().Count());
		// Only a patch on the spawner can attach this controller, so its presence shows the
		// patches were applied.
		Assert.NotNull(Host.OpenSpawner().GetComponent<CustomCategoriesController>());
	}

	[Fact]
	public void TaggedLine_TakesTheTagColour_OnlyWhileColouredLogsAreOn()
	{
		string on = Host.LogOf(() => OtherLogger.Log("tagged", LogTag.General));
		// The setting is restored before the asserts, so a failing assert cannot leave colouring
		// off for the tests that follow.
		PluginConfig.ColoredLogs.Value = false;
		string off = Host.LogOf(() => OtherLogger.Log("tagged", LogTag.General));
		PluginConfig.ColoredLogs.Value = true;

		// These are ANSI escapes for bright cyan and white; with colouring off, the line keeps the
		// plain white prefix rather than losing the escape.
		Assert.StartsWith("\u001b[96m[Info", on);
		Assert.StartsWith("\u001b[37m[Info", off);
	}

	[Fact]
	public void LoadAtStart_RegistersBothBundlesInOrder_LinksSecondaries_AndEndsAtFullProgress()
	{
		// Order is read from the start log: the bundle listed first must be logged before the
		// items bundle.
		Assert.True(Host.StartLog.IndexOf("ModA/first") < Host.StartLog.IndexOf("ModA/items"));
		Assert.True(IM.OD.ContainsKey("TestRifle") && IM.OD.ContainsKey("TestMagazine"));
		// The rifle's only secondary is the very entry registered for the magazine, while the
		// unresolved NoSuchItem is only logged.
		Assert.Same(IM.SpawnerIDs["TestMagazine"], Assert.Single(IM.SpawnerIDs["TestRifle"].Secondaries));
		Assert.Contains("names secondary NoSuchItem", Host.StartLog);
		// The empty load-last list gives no bundle, so nothing is reported.
		Assert.DoesNotContain(Framing, Host.StartLog);

		float? heard = null;
		// No frame runs between the subscription and the assert, so subscribing must itself replay
		// the last progress, which after a finished load is 1.
		LoaderStatus.ProgressUpdatedReplaying += progress => heard = progress;
		Assert.Equal(1f, heard);
	}

	[Fact]
	public void MissingBundle_IsReportedInTheLog_TheWindow_AndTheMainMenuLabel()
	{
		string log = Host.LogOf(() =>
		{
			// Loads a bundle named missing from the root folder with empty further lists; the
			// failure is reported once frames run.
			MainLoader.BundleLoadDirectFromDirectory(Host.Root, ["missing"], [], []);
			Host.RunFrames();
		});
		Assert.Contains(Framing + "\n\n(!) Issues with your mod installation", log);
		Assert.Contains(Path.Combine(Host.Root, "missing"), log);
		Assert.NotNull(GameObject.Find("OtherLoaderPatched_IssueWarningWindow"));

		// Loading the menu scene destroys every root not kept by DontDestroyOnLoad and then builds
		// the title object, so the label must be added after the scene is built.
		Game.EnterMainMenu();
		Assert.NotNull(GameObject.Find("OtherLoaderPatched_IssueWarningLabel"));

		// The click waits in GUI until the next OnGUI, so one frame runs for the window's button
		// to see it; both warning objects must then be gone and the setting saved as False.
		GUI.Click("Don't show again");
		Frame.Run();
		Assert.Null(GameObject.Find("OtherLoaderPatched_IssueWarningWindow"));
		Assert.Null(GameObject.Find("OtherLoaderPatched_IssueWarningLabel"));
		Assert.Contains("WarnAboutDetectedIssues = False", File.ReadAllText(Host.ConfigPath));
		// Restored so that later tests still get the warning.
		PluginConfig.WarnAboutDetectedIssues.Value = true;
	}

	[Fact]
	public void SpawnerOpenedWhileLoading_ShowsThePercentage_AndHidesItAtTheEnd()
	{
		// No frame runs between starting the load and opening the spawner, so the label still
		// shows 0%; RunFrames finishes the load and must hide it.
		MainLoader.BundleLoadDirectFromDirectory(Host.ModA, ["first", "items"], [], []);
		ItemSpawnerV2 spawner = Host.OpenSpawner();
		GameObject label = spawner.transform.Find("Canvas/OtherLoaderUILoadingText")!.gameObject;
		Assert.Equal("Loading mods... 0%", label.GetComponent<Text>()!.text);
		Assert.True(label.activeSelf);

		Host.RunFrames();
		Assert.False(label.activeSelf);
	}

	[Fact]
	public void CustomCategories_OpenFoldersAndSelectItems_AndLeaveTheMode()
	{
		ItemSpawnerV2 spawner = Host.OpenSpawner();
		Transform bar = spawner.transform.Find("Canvas/OtherLoaderUIContainer")!;
		Assert.NotNull(bar.Find("BTN_OtherLoaderSettings"));

		Click(bar.Find("BTN_OtherLoaderCustomCategories")!);
		Assert.Equal(["Firearms", "Ammo"], ShownTiles(spawner));
		// Two folders fill less than a page, so paging stays on the first.
		spawner.SimpleNextPage();
		spawner.SimplePrevage();
		Assert.Equal(["Firearms", "Ammo"], ShownTiles(spawner));

		// The first tile opens the Firearms folder; the rifle's tile is found by its label rather
		// than by a fixed index.
		Click(spawner.SimpleTiles[0].transform);
		Click(spawner.SimpleTiles[ShownTiles(spawner).IndexOf("TestRifle")].transform);
		Assert.Equal("TestRifle", spawner.SelectedID);

		// The first back returns from the folder to the folder list, and the second leaves the
		// custom categories, after which no tile shows.
		spawner.SimpleGoBack();
		Assert.Equal(["Firearms", "Ammo"], ShownTiles(spawner));
		spawner.SimpleGoBack();
		Assert.Empty(ShownTiles(spawner));

		Click(bar.Find("BTN_OtherLoaderCustomCategories")!);
		// Choosing one of the game's own category buttons while custom categories are open must
		// switch that mode off.
		Click(spawner.transform.Find("Canvas/0_TopBar/BTN_Cat_1_Firearms")!);
		Assert.False(spawner.GetComponent<CustomCategoriesController>()!.IsCustomCategoryModeActive);
	}

	[Fact]
	public void SettingsButton_SpawnsOnePanelAtThePointingHand_AndLogsWithoutOne()
	{
		Transform settingsButton = Host.OpenSpawner().transform.Find("Canvas/OtherLoaderUIContainer/BTN_OtherLoaderSettings")!;
		var pointable = settingsButton.GetComponent<FVRPointableButton>()!;
		// With no hand pointing at the button, the click only logs and no panel is spawned.
		pointable.PointingHands = [];
		Assert.Contains("Pointing hand is null", Host.LogOf(() => Click(settingsButton)));

		var hand = new GameObject("Hand").AddComponent<FVRViveHand>();
		hand.transform.position = new Vector3(1, 2, 3);
		pointable.PointingHands = [hand];
		// Two clicks must still leave a single panel, placed at the hand's height of 2.
		Click(settingsButton);
		Click(settingsButton);

		GameObject panel = Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "OtherLoaderSettingsPanel").gameObject;
		Assert.Equal(2, panel.transform.position.y);
		Assert.NotNull(panel.transform.Find("BTN_HotLoad")!.GetComponent<Button>());
		// The setting changes after the panel exists, so the toggle must follow the setting, not
		// just take its value when the panel is built.
		PluginConfig.PreventSelectingModTagsFromHeldObject.Value = false;
		Assert.False(panel.transform.Find("PreventSelectingModTagsFromHeldObject")!.GetComponent<Toggle>()!.isOn);
		PluginConfig.PreventSelectingModTagsFromHeldObject.Value = true;

		// A spawner without the back button, whose font the loading label borrows, still gets it.
		ItemSpawnerV2 withoutBackButton = Game.OpenItemSpawner();
		// The back button is cleared after Awake has set it but before Start, which runs in the
		// next frame.
		withoutBackButton.GO_SimpleTiles_BackButton = null!;
		Frame.Run();
		Assert.NotNull(withoutBackButton.transform.Find("Canvas/OtherLoaderUIContainer/BTN_OtherLoaderSettings"));
	}

	[Fact]
	public void HotLoad_StartsNewModPlugins_LoadsTheirFoldersOnce_AndRedrawsTheSpawners()
	{
		ItemSpawnerV2 spawner = Host.OpenSpawner();
		Click(spawner.transform.Find("Canvas/OtherLoaderUIContainer/BTN_OtherLoaderCustomCategories")!);
		Click(spawner.SimpleTiles[0].transform);
		// ModB is written after start-up, so only a hot load can find its two bundles.
		Host.WriteMod("ModB", Host.Bundle("TestPistol", "Firearm"), Host.Bundle("TestPistolMagazine", "Magazine"));

		// A panel is spawned directly for a new hand to reach its hot-load button; RunFrames lets
		// the load that the click starts run to its end.
		SpawnablePanelManager.SpawnPanel(new GameObject("Hand").AddComponent<FVRViveHand>());
		Click(GameObject.Find("OtherLoaderSettingsPanel")!.transform.Find("BTN_HotLoad")!);
		Host.RunFrames();

		Assert.True(IM.OD.ContainsKey("TestPistol") && IM.OD.ContainsKey("TestPistolMagazine"));
		// Nothing stays queued for direct loading afterwards, so another hot load will not load
		// the same folders again.
		Assert.Empty(OtherLoader.OtherLoader.DirectLoadMods);
		// The spawner was left inside the Firearms folder, so the redraw must bring the new pistol
		// into the shown tiles.
		Assert.Contains("TestPistol", ShownTiles(spawner));
		Assert.Contains(IM.OD["TestPistol"], ModularWorkshopManager.ItemPrefabs);
	}

	[Fact]
	public void HotLoad_IsRefusedWithoutTheCompanionPlugin_AndWhileLoading()
	{
		const string companion = "Cyneno.OtherLoaderPatchedExtras";
		// The companion plug-in is taken out of the chainloader's table only for the refused call
		// and then put back, as other tests rely on it.
		Chainloader.PluginInfos.Remove(companion, out var companionPlugin);
		Assert.Contains("hotloading mods is not available", Host.LogOf(HotLoadingCoordinator.PerformHotLoad));
		Chainloader.PluginInfos[companion] = companionPlugin!;

		// A load left running makes hot load refuse; RunFrames lets that load finish so the next
		// test starts idle.
		MainLoader.BundleLoadDirectFromDirectory(Host.ModA, ["first"], [], []);
		Assert.Contains("Asset loading is currently in progress.", Host.LogOf(HotLoadingCoordinator.PerformHotLoad));
		Host.RunFrames();
	}

	[Fact]
	public void TagsFromTheHeldObject_KeepTheEarlierModTags_OnlyWhileTheSettingIsOn()
	{
		ItemSpawnerV2 spawner = Host.OpenSpawner();
		spawner.HeldObject = new FVRObject { Tags = { [TagType.Category] = ["Pistol"], [TagTypeExtensions.MOD_TAG_ID] = ["HeldMod"] } };

		// With the setting on, mod tags selected earlier must stay in place of the held object's
		// mod tags.
		spawner.m_selectedTags[spawner.PMode] = new() { [TagTypeExtensions.MOD_TAG_ID] = ["EarlierMod"] };
		spawner.SelectTagsOnHeldObject();
		Assert.Equal(["EarlierMod"], spawner.m_selectedTags[spawner.PMode][TagTypeExtensions.MOD_TAG_ID]);

		// With no earlier selection, no mod tags at all are taken from the held object.
		spawner.m_selectedTags.Clear();
		spawner.SelectTagsOnHeldObject();
		Assert.False(spawner.m_selectedTags[spawner.PMode].ContainsKey(TagTypeExtensions.MOD_TAG_ID));

		// With the setting off, the held object's mod tags are taken; it is restored before the
		// assert so that a failure cannot leave it off.
		PluginConfig.PreventSelectingModTagsFromHeldObject.Value = false;
		spawner.SelectTagsOnHeldObject();
		PluginConfig.PreventSelectingModTagsFromHeldObject.Value = true;
		Assert.Equal(["HeldMod"], spawner.m_selectedTags[spawner.PMode][TagTypeExtensions.MOD_TAG_ID]);
	}

	/// <summary>
	/// Invokes the button's onClick listeners directly, with no hand or pointer involved.
	/// </summary>
	private static void Click(Transform button) => button.GetComponent<Button>()!.onClick.Invoke();

	/// <summary>
	/// Labels of the active tiles in tile order, each read from the first Text found in the tile or
	/// its children.
	/// </summary>
	private static List<string> ShownTiles(ItemSpawnerV2 spawner) =>
		spawner.SimpleTiles.Where(tile => tile.activeSelf).Select(tile => tile.GetComponentInChildren<Text>()!.text).ToList();
}
