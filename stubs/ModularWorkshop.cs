// Stand-in for the Modular Workshop mod, which is not here: a plug-in whose ReloadDatabase setting,
// null until the plug-in starts, rebuilds its list of item prefabs from the game's objects when set
// true.
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using FistVR;

namespace ModularWorkshop;

[BepInPlugin("ModularWorkshop", "ModularWorkshop", "1.0.0")]
public class ModularWorkshopManager : BaseUnityPlugin
{
	public static ConfigEntry<bool>? ReloadDatabase;
	public static List<FVRObject> ItemPrefabs { get; private set; } = new();

	private void Awake()
	{
		ReloadDatabase = Config.Bind("Debug", "ReloadDatabase", false, "Rebuilds the database of item prefabs when set true.");
		ReloadDatabase.SettingChanged += (_, _) =>
		{
			if (ReloadDatabase.Value)
				ItemPrefabs = IM.OD.Values.ToList();
		};
	}
}
