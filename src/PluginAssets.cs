using System.IO;
using OtherLoader.Common.Unity;
using UnityEngine;

namespace OtherLoader;

internal static class PluginAssets
{
	private static Sprite? _settingsIcon;

	/// <summary>
	/// Made from the image that ships beside the plug-in's assembly, on first use.
	/// </summary>
	public static Sprite? SettingsIcon => _settingsIcon ??= SpriteMaker.CreateSpriteFromImage(
		Path.Combine(Path.GetDirectoryName(typeof(PluginAssets).Assembly.Location)!, "settings_icon.png"));

	public static string CustomCategoriesButtonLabel() => "Custom Categories";

	public static string ModsLoadingProgressLabel(int percent) => $"Loading mods... {percent}%";
}
