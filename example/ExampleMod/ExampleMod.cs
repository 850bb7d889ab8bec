// A mod plug-in, as mods ship them: it queues its own folder's bundles with the loader.
using System.IO;
using BepInEx;

namespace ExampleMod;

[BepInPlugin("ExampleMod", "ExampleMod", "1.0.0")]
public class ExampleMod : BaseUnityPlugin
{
	private void Awake() =>
		OtherLoader.OtherLoader.RegisterDirectLoad(Path.GetDirectoryName(GetType().Assembly.Location)!, "first", "items", "");
}
