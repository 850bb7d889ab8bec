/*
 * Binds the loader's three settings to the BepInEx config file, and redraws the item spawners in
 * the scene once new items are loaded.
 */
using BepInEx.Configuration;
using FistVR;
using OtherLoader.Common;
using OtherLoader.Common.Unity;

namespace OtherLoader;

internal static class PluginConfig
{
	/// <summary>
	/// All three entries stay null until Bind runs, so reading a Value before then throws a
	/// NullReferenceException.
	/// </summary>
	public static ConfigEntry<bool> ColoredLogs = null!;
	public static ConfigEntry<bool> WarnAboutDetectedIssues = null!;
	public static ConfigEntry<bool> PreventSelectingModTagsFromHeldObject = null!;

	public static void Bind(ConfigFile config)
	{
		// Each key is its field's name: renaming a field renames the key in the config file, and a
		// value saved under the old key is not read.
		ColoredLogs = config.Bind("Logging", nameof(ColoredLogs), true,
			"Writes tagged log lines in their tag's colour.");
		WarnAboutDetectedIssues = config.Bind("General", nameof(WarnAboutDetectedIssues), true,
			"Shows a window and a main menu label when mod installation issues are detected.");
		PreventSelectingModTagsFromHeldObject = config.Bind("ItemSpawner", nameof(PreventSelectingModTagsFromHeldObject), true,
			"Keeps the selected mod tags when the item spawner selects the tags of the held object.");
		ConfigFileOrphanedEntriesClearer.Clear(config);
	}

	/// <summary>
	/// Redraws every item spawner in the scene, so items loaded since are shown.
	/// </summary>
	public static void RefreshItemSpawnerUI() =>
		SceneUtils.RunOnAllInstancesOfType<ItemSpawnerV2>(itemSpawner =>
		{
			itemSpawner.RedrawSimpleCanvas();
			itemSpawner.RedrawStandardCanvases();
		}, OtherLoader.ExceptionCatcher);
}
