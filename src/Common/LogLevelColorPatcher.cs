/*
 * Harmony prefix on BepInEx's GetConsoleColor that lets a caller queue one color to override the
 * next console color lookup.
 */
using System;
using BepInEx.Logging;
using HarmonyLib;

namespace OtherLoader.Common;

[HarmonyPatch(typeof(LogLevelExtensions))]
[HarmonyWrapSafe]
internal static class LogLevelColorPatcher
{
	private static ConsoleColor? _queuedColor;

	public static void QueueColor(ConsoleColor? color) => _queuedColor = color;

	[HarmonyPatch(nameof(LogLevelExtensions.GetConsoleColor)), HarmonyPrefix]
	private static bool GetConsoleColor_Prefix(ref ConsoleColor __result)
	{
		// With colored logs off, the original runs and any queued color stays queued.
		if (!PluginConfig.ColoredLogs.Value) return true;
		if (_queuedColor == null) return true;
		__result = _queuedColor.Value;
		// Consumed by one lookup; later lines get the level's usual color.
		_queuedColor = null;
		return false;
	}
}
