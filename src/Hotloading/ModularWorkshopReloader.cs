using ModularWorkshop;
using OtherLoader.Logging;

namespace OtherLoader.Hotloading;

internal static class ModularWorkshopReloader
{
	/// <summary>
	/// Reloads the database of item Prefabs and Box Prefabs in Modular Workshop.
	/// </summary>
	public static void TryReloadDatabase()
	{
		// Setting false first guarantees a false-to-true change even if the value was already
		// true; ending on false lets the next call change it again.
		if (ModularWorkshopManager.ReloadDatabase != null)
		{
			OtherLogger.Log($"[{nameof(ModularWorkshopReloader)}] Triggering ReloadDatabase", LogTag.General);
			ModularWorkshopManager.ReloadDatabase.Value = false;
			ModularWorkshopManager.ReloadDatabase.Value = true;
			ModularWorkshopManager.ReloadDatabase.Value = false;
		}
	}
}
