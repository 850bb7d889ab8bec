using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FistVR;
using OtherLoader.Common;
using OtherLoader.Common.FVR;
using OtherLoader.IssueChecking;
using OtherLoader.ItemSpawner.SecondaryObjectsLinker;
using OtherLoader.Logging;
using UnityEngine;

namespace OtherLoader.AssetLoading;

internal static class MainLoader
{
	/// <summary>
	/// Install issues found since the current load began; they are reported when it ends.
	/// </summary>
	private static readonly List<string> Issues = new();

	public static void LoadDirectLoadMods()
	{
		foreach (OtherLoader.DirectLoadMod mod in OtherLoader.DirectLoadMods)
		{
			// Each list is comma-separated, and an empty string yields one empty entry.
			MainLoader.BundleLoadDirectFromDirectory(mod.Path,
			                                         mod.LoadFirst.Split(','),
			                                         mod.LoadAny.Split(','),
			                                         mod.LoadLast.Split(','));
		}

		// Reset queue so mods are direct loaded only once for some reason
		OtherLoader.DirectLoadMods.Clear();
	}

	/// <summary>
	/// Loads the folder's bundles in one coroutine: the load-first ones, then the load-any ones, then
	/// the load-last ones. Empty names are skipped.
	/// </summary>
	public static void BundleLoadDirectFromDirectory(string path, string[] loadFirst, string[] loadAny, string[] loadLast)
	{
		List<string> bundleNames = loadFirst.Concat(loadAny).Concat(loadLast).Where(name => !name.IsNullOrEmpty()).ToList();
		LoaderStatus.AddBundles(bundleNames.Count);
		OtherLoader.CoroutineStarter.Invoke(LoadBundles(path, bundleNames));
	}

	private static IEnumerator LoadBundles(string path, List<string> bundleNames)
	{
		foreach (string bundleName in bundleNames)
		{
			string bundlePath = Path.Combine(path, bundleName);
			AnvilCallback<AssetBundle> bundleCallback = AnvilCallbackCreator.FromAssetBundle(bundlePath);
			yield return bundleCallback;

			AssetBundle? bundle = bundleCallback.Result;
			if (bundle == null)
				Issues.Add($"Asset bundle {bundlePath} is missing or failed to load");
			else
				RegisterAssets(bundle, bundlePath);

			LoaderStatus.BundleLoaded();
			if (!LoaderStatus.IsCurrentlyLoading())
			{
				ItemSpawnerIDLinker.LinkQueuedEntries();
				IssueReporter.ReportIssues(Issues);
				Issues.Clear();
			}
		}
	}

	private static void RegisterAssets(AssetBundle bundle, string bundlePath)
	{
		foreach (FVRObject fvrObject in bundle.LoadAllAssets<FVRObject>())
			IM.OD.AddIfUnique(fvrObject.ItemID, fvrObject);

		foreach (ItemSpawnerID spawnerID in bundle.LoadAllAssets<ItemSpawnerID>())
		{
			IM.SpawnerIDs.AddIfUnique(spawnerID.ItemID, spawnerID);
			ItemSpawnerIDLinker.QueueEntry(spawnerID);
		}

		OtherLogger.Log($"Loaded asset bundle {bundlePath}", LogTag.AssetLoading);
	}
}
