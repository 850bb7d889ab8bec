using System;
using System.Collections;
using System.Collections.Generic;
using BepInEx;
using HarmonyLib;
using OtherLoader.AssetLoading;
using OtherLoader.Common;
using OtherLoader.IssueChecking;
using OtherLoader.Logging;
using UnityEngine.SceneManagement;

namespace OtherLoader;

[BepInPlugin(Guid, "OtherLoaderPatched", "1.0.0")]
public class OtherLoader : BaseUnityPlugin
{
	private const string Guid = "OtherLoaderPatched";

	internal static ExceptionCatcher ExceptionCatcher = null!;
	internal static Action<IEnumerator> CoroutineStarter = null!;

	/// <summary>
	/// Mod folders waiting to be loaded. The plug-in loads them at its start, and a hot load loads
	/// those queued since.
	/// </summary>
	internal static readonly List<DirectLoadMod> DirectLoadMods = new();

	internal class DirectLoadMod
	{
		public string Path = "";
		public string LoadFirst = "";
		public string LoadAny = "";
		public string LoadLast = "";
	}

	/// <summary>
	/// Queues a mod folder to load. Each list holds comma-separated bundle names from that folder:
	/// those to load first, in any order, and last.
	/// </summary>
	public static void RegisterDirectLoad(string path, string loadFirst, string loadAny, string loadLast) =>
		DirectLoadMods.Add(new DirectLoadMod { Path = path, LoadFirst = loadFirst, LoadAny = loadAny, LoadLast = loadLast });

	private void Awake()
	{
		OtherLogger.Initialize(Logger);
		PluginConfig.Bind(Config);
		ExceptionCatcher = new ExceptionCatcher(Logger);
		CoroutineStarter = StartCoroutine;
		new Harmony(Guid).PatchAll();
		SceneManager.sceneLoaded += (scene, _) => CoroutineStarter(IssueReporter.DisplayWarningInScene(scene));
	}

	/// <summary>
	/// Start runs after every plug-in's Awake, so the folders that other plug-ins queue there are
	/// loaded.
	/// </summary>
	private void Start() => MainLoader.LoadDirectLoadMods();
}
