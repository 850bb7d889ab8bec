using System.Collections;
using System.Collections.Generic;
using System.Text;
using OtherLoader.Common;
using OtherLoader.Common.Unity;
using OtherLoader.Logging;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace OtherLoader.IssueChecking;

/// <summary>
/// Logs detected install issues once and shows them in a modal window and as a label in the main
/// menu.
/// </summary>
internal static class IssueReporter
{
	/// <summary>
	/// Stays set after reporting so each later main-menu entry can rebuild the label.
	/// </summary>
	private static bool _wereIssuesFound;
	private static GameObject? _warningInSceneGameO;

	public static void ReportIssues(List<string> issues)
	{
		// An empty list logs nothing, opens no window and leaves the flag unset, so no label ever
		// appears.
		if (issues.Count == 0) return;
		_wereIssuesFound = true;

		const int consoleSize = 80;
		string consoleHeader = new string('/', consoleSize);

		// Formatted issues list
		var issuesFormatBuilder = new StringBuilder();
		issuesFormatBuilder.AppendLine("(!) Issues with your mod installation have been detected:");
		issuesFormatBuilder.AppendLine();

		for (var i = 0; i < issues.Count; i++)
		{
			string issue = issues[i];

			issuesFormatBuilder.Append($"{i + 1}. {issue}");

			// The blank line goes only between items, so the text ends right after the last issue.
			if (i < issues.Count - 1)
			{
				// Only append a newline if its not the last one
				issuesFormatBuilder.AppendLine();
				issuesFormatBuilder.AppendLine();
			}
		}

		string issuesFormat = issuesFormatBuilder.ToString();

		OtherLogger.LogFatal("\n"
		                     + consoleHeader + "\n"
		                     + "\n" +
		                     issuesFormat + "\n"
		                     + "\n" + consoleHeader);

		// Show warning UI

		if (!PluginConfig.WarnAboutDetectedIssues.Value) return;

		var warningUIGameO = new GameObject("OtherLoaderPatched_IssueWarningWindow");
		var modalWindow = warningUIGameO.AddComponent<IssueReportModalWindow>();
		// Keeps the window alive across scene loads until the player closes it.
		Object.DontDestroyOnLoad(modalWindow.gameObject);

		modalWindow.Message = issuesFormat;

		// Shows the label now only if the active scene is already the main menu.
		OtherLoader.CoroutineStarter.Invoke(DisplayWarningInScene(SceneManager.GetActiveScene()));
	}

	public static void HideWarningInScene()
	{
		if (_warningInSceneGameO == null) return;
		Object.Destroy(_warningInSceneGameO);
		_warningInSceneGameO = null;
	}

	public static IEnumerator DisplayWarningInScene(Scene? scene)
	{
		try
		{
			// A null scene also has a null name, so it takes this early exit too.
			if (scene?.name != "MainMenu3")
			{
				// We don't want to show it if we're not in the menu - reset _warningInSceneGameO so it's regenerated upon next menu entry
				_warningInSceneGameO = null;
				yield break;
			}

			// If no issues were found or the warning is disabled or the warning has already been displayed, don't do anything else
			if (!_wereIssuesFound || !PluginConfig.WarnAboutDetectedIssues.Value || _warningInSceneGameO != null)
				yield break;

			// Grab the title texts from the weapon description info in the spawner
			var originalLabel = GameObject.Find("Label_Description_1_Title (5)");
			// If the label is not found this throws, and the catch below logs it.
			Transform parent = originalLabel.transform.parent;
			_warningInSceneGameO = Object.Instantiate(originalLabel, parent);
			var warningText = _warningInSceneGameO.GetComponent<Text>();
			RectTransform? warningTransform = _warningInSceneGameO.GetComponent<RectTransform>();

			_warningInSceneGameO.name = "OtherLoaderPatched_IssueWarningLabel";
			// This is a world position, while the rotation and scale below are relative to the
			// parent.
			_warningInSceneGameO.transform.position = new Vector3(0f, 3.5f, 3f);
			_warningInSceneGameO.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
			_warningInSceneGameO.transform.localScale = new Vector3(0.04f, 0.04f, 0.04f);

			warningText.text = "Issues with your mod installation have been detected! Check the console or game window.";
			warningText.color = new Color(1, 0.5f, 0.5f);
			warningTransform.sizeDelta = new Vector2(300, 300);

			var warningShadow = _warningInSceneGameO.AddComponent<Outline>();
			warningShadow.effectColor = Color.black;
			warningShadow.effectDistance = new Vector2(1.1f, 1.1f);
		}
		catch (System.Exception ex)
		{
			OtherLogger.LogError($"Exception when displaying IssueReporter warning in scene: {ex}");
		}
	}
}
