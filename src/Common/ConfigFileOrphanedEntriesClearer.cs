/*
 * Empties the orphaned-entry dictionary of a BepInEx ConfigFile through a field reference to the
 * property's private backing field, then saves the file so those entries aren't written back.
 */
using System.Collections.Generic;
using BepInEx.Configuration;
using HarmonyLib;
using OtherLoader.Logging;

namespace OtherLoader.Common;

internal static class ConfigFileOrphanedEntriesClearer
{
	private static readonly AccessTools.FieldRef<ConfigFile, Dictionary<ConfigDefinition, string>> OrphanedEntries =
		AccessTools.FieldRefAccess<ConfigFile, Dictionary<ConfigDefinition, string>>("<OrphanedEntries>k__BackingField");

	public static void Clear(ConfigFile configFile)
	{
		Dictionary<ConfigDefinition, string> orphanedEntries = OrphanedEntries.Invoke(configFile);
		// Null or empty means nothing to drop, so nothing is logged and no save happens.
		if (orphanedEntries == null || orphanedEntries.Count == 0)
			return;

		OtherLogger.LogInfo($"Clearing {orphanedEntries.Count} orphaned config file entries");
		orphanedEntries.Clear();
		configFile.Save();
	}
}
