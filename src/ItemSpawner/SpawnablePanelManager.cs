using BepInEx.Configuration;
using FistVR;
using OtherLoader.Hotloading;
using UnityEngine;
using UnityEngine.UI;

namespace OtherLoader.ItemSpawner;

/// <summary>
/// The plug-in's settings panel: a hot-load button and a toggle for each setting.
/// </summary>
internal static class SpawnablePanelManager
{
	private static GameObject? _panel;

	/// <summary>
	/// There is one panel at a time: an existing one moves to the hand.
	/// </summary>
	public static void SpawnPanel(FVRViveHand hand)
	{
		if (_panel == null)
		{
			_panel = new GameObject("OtherLoaderSettingsPanel");
			PanelChild("BTN_HotLoad", "Hot load mods").AddComponent<Button>().onClick.AddListener(HotLoadingCoordinator.PerformHotLoad);

			foreach (ConfigEntry<bool> setting in new[] { PluginConfig.ColoredLogs, PluginConfig.WarnAboutDetectedIssues, PluginConfig.PreventSelectingModTagsFromHeldObject })
			{
				var toggle = PanelChild(setting.Definition.Key, setting.Description).AddComponent<Toggle>();
				toggle.isOn = setting.Value;
				toggle.onValueChanged.AddListener(isOn => setting.Value = isOn);
				// The toggle follows the setting when it is changed elsewhere too.
				setting.SettingChanged += (_, _) => toggle.isOn = setting.Value;
			}
		}

		_panel.transform.position = hand.transform.position;
	}

	private static GameObject PanelChild(string name, string label)
	{
		var child = new GameObject(name);
		child.transform.SetParent(_panel!.transform);
		child.AddComponent<Text>().text = label;
		return child;
	}
}
