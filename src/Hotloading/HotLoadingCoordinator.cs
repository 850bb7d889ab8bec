/*
 * Hot-loads mods through the Extras companion plug-in's API, which discovers and loads new mod
 * assemblies, then loads direct-load mods. A progress listener waits for completion before linking
 * queued spawner IDs, refreshing the spawner UI and reloading the Modular Workshop database.
 */
using BepInEx.Bootstrap;
using OtherLoader.AssetLoading;
using OtherLoader.ItemSpawner.SecondaryObjectsLinker;
using OtherLoader.Logging;

namespace OtherLoader.Hotloading;

internal static class HotLoadingCoordinator
{
	public static void PerformHotLoad()
	{
		if (!Chainloader.PluginInfos.ContainsKey("Cyneno.OtherLoaderPatchedExtras"))
		{
			OtherLogger.LogWarning("OtherLoaderPatched_Extras is not installed, hotloading mods is not available!");
			return;
		}

		OtherLoader.ExceptionCatcher.Run(PerformHotLoadInternal);
	}

	private static void PerformHotLoadInternal()
	{
		// A load already running here or in the companion plug-in stops the request before
		// subscribing, so no extra listener is left behind.
		if (LoaderStatus.IsCurrentlyLoading() || Cyneno.OtherLoaderPatchedExtras.API.IsHotLoadingInProgress())
		{
			OtherLogger.Log("Asset loading is currently in progress.", LogTag.General);
			return;
		}

		// Subscribed before loading starts, so progress raised by the calls below is seen.
		LoaderStatus.ProgressUpdated += OnLoaderProgress;

		Cyneno.OtherLoaderPatchedExtras.API.DiscoverAndHotLoadModAssemblies();

		MainLoader.LoadDirectLoadMods();
	}
	private static void OnLoaderProgress(float progress)
	{
		// Partial progress is ignored; the handler unsubscribes itself on completion, so the
		// linking runs once per hot load.
		if (progress < 1) return;
		LoaderStatus.ProgressUpdated -= OnLoaderProgress;

		ItemSpawnerIDLinker.LinkQueuedEntries();

		// Refresh UI
		PluginConfig.RefreshItemSpawnerUI();

		// Like the companion plug-in's calls, the reloader's are only reached where its mod runs.
		if (Chainloader.PluginInfos.ContainsKey("ModularWorkshop"))
			ModularWorkshopReloader.TryReloadDatabase();
	}
}
