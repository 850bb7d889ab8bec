using System;
using System.IO;
using System.Text.Json;
using BepInEx.Bootstrap;
using FistVR;
using UnityEngine;

namespace Tests;

/// <summary>
/// Starts the plug-in once, as the example does, in a new game folder whose plugins folder holds
/// ExampleMod in ModA, and whose config file holds an entry from an older version.
/// </summary>
internal static class Host
{
	public static readonly string Root = Directory.CreateTempSubdirectory("otherloader").FullName;
	public static readonly string ModA = WriteMod("ModA", Bundle("TestRifle", "Firearm", "TestMagazine", "NoSuchItem"), Bundle("TestMagazine", "Magazine"));
	public static readonly string ConfigPath = Path.Combine(Root, "config", "OtherLoaderPatched.cfg");
	private static readonly StringWriter Log = new();
	public static readonly string StartLog;

	static Host()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath)!);
		File.WriteAllText(ConfigPath, "[General]\nRemovedSetting = 1\n");
		Console.SetOut(Log);
		Chainloader.Start(Path.Combine(Root, "plugins"), typeof(OtherLoader.OtherLoader).Assembly, typeof(Chainloader).Assembly);
		Game.EnterMainMenu();
		RunFrames();
		StartLog = Log.ToString();
	}

	public static void RunFrames()
	{
		while (Frame.Run()) { }
	}

	public static ItemSpawnerV2 OpenSpawner()
	{
		ItemSpawnerV2 spawner = Game.OpenItemSpawner();
		Frame.Run();
		return spawner;
	}

	public static string LogOf(Action action)
	{
		int start = Log.GetStringBuilder().Length;
		action();
		return Log.ToString()[start..];
	}

	/// <summary>A mod folder with ExampleMod, which queues its bundles "first" and "items".</summary>
	public static string WriteMod(string folder, string first, string items)
	{
		string path = Directory.CreateDirectory(Path.Combine(Root, "plugins", folder)).FullName;
		File.Copy(Path.Combine(AppContext.BaseDirectory, "ExampleMod.dll"), Path.Combine(path, "ExampleMod.dll"));
		File.WriteAllText(Path.Combine(path, "first"), first);
		File.WriteAllText(Path.Combine(path, "items"), items);
		return path;
	}

	public static string Bundle(string itemID, string category, params string[] secondaryIDs) => JsonSerializer.Serialize(new
	{
		FVRObject = new[] { new { ItemID = itemID, Category = category } },
		ItemSpawnerID = new[] { new { ItemID = itemID, DisplayName = itemID, SecondaryIDs = secondaryIDs, MainObject = new { ItemID = itemID, Category = category } } },
	});
}
