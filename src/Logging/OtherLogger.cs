using System;
using BepInEx.Logging;
using OtherLoader.Common;

namespace OtherLoader.Logging;

internal enum LogTag
{
	General,
	AssetLoading,
	ItemSpawnerPatches,
}

internal static class OtherLogger
{
	private static ManualLogSource _log = null!;

	public static void Initialize(ManualLogSource log) => _log = log;

	/// <summary>
	/// Logs at info level, in the tag's colour while coloured logs are on.
	/// </summary>
	public static void Log(string message, LogTag tag)
	{
		// Queued only when it is used up at once, so no colour is left waiting for another line.
		if (PluginConfig.ColoredLogs.Value)
			LogLevelColorPatcher.QueueColor(TagColor(tag));
		_log.LogInfo($"[{tag}] {message}");
	}

	private static ConsoleColor TagColor(LogTag tag) => tag switch
	{
		LogTag.AssetLoading => ConsoleColor.Green,
		LogTag.ItemSpawnerPatches => ConsoleColor.Magenta,
		_ => ConsoleColor.Cyan,
	};

	public static void LogInfo(string message) => _log.LogInfo(message);
	public static void LogWarning(string message) => _log.LogWarning(message);
	public static void LogError(string message) => _log.LogError(message);
	public static void LogFatal(string message) => _log.LogFatal(message);
}
