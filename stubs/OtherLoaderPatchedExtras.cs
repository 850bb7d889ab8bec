// Stand-in for the companion plug-in Cyneno.OtherLoaderPatchedExtras, which is not here: it starts
// the mod plug-in assemblies that appeared in the plugins folder since start, through the BepInEx
// stand-in's loader.
using BepInEx;
using BepInEx.Bootstrap;

namespace Cyneno.OtherLoaderPatchedExtras;

[BepInPlugin("Cyneno.OtherLoaderPatchedExtras", "OtherLoaderPatched Extras", "1.0.0")]
public class OtherLoaderPatchedExtras : BaseUnityPlugin;

public static class API
{
	private static bool _hotLoadingInProgress;

	public static bool IsHotLoadingInProgress() => _hotLoadingInProgress;

	public static void DiscoverAndHotLoadModAssemblies()
	{
		_hotLoadingInProgress = true;
		Chainloader.StartPlugins(Chainloader.LoadNewPluginAssemblies());
		_hotLoadingInProgress = false;
	}
}
