using System.Collections.Generic;
using FistVR;
using OtherLoader.Common;
using OtherLoader.Logging;

namespace OtherLoader.ItemSpawner.SecondaryObjectsLinker;

/// <summary>
/// Entries name their secondaries by item ID, and those may come from a bundle loaded later, so
/// the queued entries are linked once a load has ended.
/// </summary>
internal static class ItemSpawnerIDLinker
{
	private static readonly List<ItemSpawnerID> QueuedEntries = new();

	public static void QueueEntry(ItemSpawnerID entry) => QueuedEntries.Add(entry);

	public static void LinkQueuedEntries()
	{
		foreach (ItemSpawnerID entry in QueuedEntries)
		{
			foreach (string secondaryID in entry.SecondaryIDs)
			{
				ItemSpawnerID? secondary = IM.SpawnerIDs.GetValueOrNull(secondaryID);
				if (secondary == null)
					OtherLogger.LogWarning($"Spawner entry {entry.ItemID} names secondary {secondaryID}, which no loaded entry has");
				else
					entry.Secondaries.AddIfUnique(secondary);
			}
		}

		QueuedEntries.Clear();
	}
}
