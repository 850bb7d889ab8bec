// Stand-in for the BepInEx mod loader (BepInEx, .Configuration, .Logging, .Bootstrap), which cannot
// run here: plug-in classes started by Chainloader.Start, config files that are read and written,
// and log sources that write each line to the console in its level's colour. Only the members the
// plug-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin(string GUID, string Name, string Version) : Attribute
	{
		public string GUID { get; } = GUID;
		public string Name { get; } = Name;
		public string Version { get; } = Version;
	}

	public abstract class BaseUnityPlugin : MonoBehaviour
	{
		protected BaseUnityPlugin()
		{
			BepInPlugin metadata = GetType().GetCustomAttribute<BepInPlugin>()!;
			Logger = new ManualLogSource(metadata.Name);
			Config = new ConfigFile(Path.Combine(Chainloader.ConfigPath, metadata.GUID + ".cfg"));
		}

		public ConfigFile Config { get; }
		protected ManualLogSource Logger { get; }
	}
}

namespace BepInEx.Bootstrap
{
	public static class Chainloader
	{
		private static readonly HashSet<string> LoadedFiles = new();
		private static string _pluginPath = "";
		internal static string ConfigPath = "";

		public static Dictionary<string, BaseUnityPlugin> PluginInfos { get; } = new();

		/// <summary>
		/// The host's part: starts the plug-in classes of the given assemblies and of the assemblies
		/// in the plugins folder; the config folder lies beside it.
		/// </summary>
		public static void Start(string pluginPath, params Assembly[] assemblies)
		{
			_pluginPath = Path.GetFullPath(pluginPath);
			ConfigPath = Path.Combine(Path.GetDirectoryName(_pluginPath)!, "config");
			StartPlugins(assemblies.Concat(LoadNewPluginAssemblies()));
		}

		/// <summary>Loads the assemblies that appeared in the plugins folder since the last call.</summary>
		public static List<Assembly> LoadNewPluginAssemblies() =>
			Directory.GetFiles(_pluginPath, "*.dll", SearchOption.AllDirectories).Where(LoadedFiles.Add).Select(Assembly.LoadFile).ToList();

		public static void StartPlugins(IEnumerable<Assembly> assemblies)
		{
			foreach (Type type in assemblies.SelectMany(assembly => assembly.GetTypes()))
			{
				BepInPlugin? metadata = type.GetCustomAttribute<BepInPlugin>();
				if (metadata == null || !type.IsSubclassOf(typeof(BaseUnityPlugin)))
					continue;
				var manager = new GameObject(metadata.Name);
				UnityEngine.Object.DontDestroyOnLoad(manager);
				PluginInfos[metadata.GUID] = (BaseUnityPlugin)manager.AddComponent(type);
			}
		}
	}
}

namespace BepInEx.Configuration
{
	public record ConfigDefinition(string Section, string Key);

	public abstract class ConfigEntryBase(ConfigDefinition definition, string description)
	{
		public ConfigDefinition Definition { get; } = definition;
		public string Description { get; } = description;
		public abstract object BoxedValue { get; }
	}

	public class ConfigEntry<T>(ConfigFile configFile, ConfigDefinition definition, T initialValue, string description)
		: ConfigEntryBase(definition, description)
	{
		private T _value = initialValue;
		public event EventHandler? SettingChanged;
		public override object BoxedValue => Value!;

		/// <summary>A new value is saved to the file at once.</summary>
		public T Value
		{
			get => _value;
			set
			{
				if (EqualityComparer<T>.Default.Equals(_value, value))
					return;
				_value = value;
				configFile.Save();
				SettingChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Lines of the form "Key = Value" under "[Section]"; "#" starts a comment. Entries read from the
	/// file stay orphaned until a plug-in binds them.
	/// </summary>
	public class ConfigFile
	{
		private readonly string _path;
		private readonly List<ConfigEntryBase> _entries = new();

		public ConfigFile(string path)
		{
			_path = path;
			if (!File.Exists(path))
				return;
			string section = "";
			foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith('#')))
			{
				if (line.StartsWith('['))
					section = line.Trim('[', ']');
				else if (line.Split('=', 2) is [var key, var value])
					OrphanedEntries[new ConfigDefinition(section, key.Trim())] = value.Trim();
			}
		}

		public Dictionary<ConfigDefinition, string> OrphanedEntries { get; } = new();

		public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
		{
			var definition = new ConfigDefinition(section, key);
			T value = OrphanedEntries.Remove(definition, out string? text) ? (T)Convert.ChangeType(text, typeof(T)) : defaultValue;
			var entry = new ConfigEntry<T>(this, definition, value, description);
			_entries.Add(entry);
			Save();
			return entry;
		}

		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
			File.WriteAllLines(_path,
				_entries.Select(e => (e.Definition, Text: $"## {e.Description}\n{e.Definition.Key} = {e.BoxedValue}\n"))
				        .Concat(OrphanedEntries.Select(o => (Definition: o.Key, Text: $"{o.Key.Key} = {o.Value}\n")))
				        .GroupBy(e => e.Definition.Section)
				        .SelectMany(group => group.Select(e => e.Text).Prepend($"[{group.Key}]")));
		}
	}
}

namespace BepInEx.Logging
{
	public enum LogLevel { Fatal, Error, Warning, Message, Info, Debug }

	public static class LogLevelExtensions
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ConsoleColor GetConsoleColor(this LogLevel level) => level switch
		{
			LogLevel.Fatal or LogLevel.Error => ConsoleColor.Red,
			LogLevel.Warning => ConsoleColor.Yellow,
			LogLevel.Message => ConsoleColor.White,
			LogLevel.Debug => ConsoleColor.DarkGray,
			_ => ConsoleColor.Gray,
		};
	}

	public class ManualLogSource(string sourceName)
	{
		public void LogFatal(object data) => Log(LogLevel.Fatal, data);
		public void LogError(object data) => Log(LogLevel.Error, data);
		public void LogWarning(object data) => Log(LogLevel.Warning, data);
		public void LogInfo(object data) => Log(LogLevel.Info, data);

		/// <summary>Writes the line in the level's console colour, as an ANSI escape code.</summary>
		public void Log(LogLevel level, object data)
		{
			int color = (int)level.GetConsoleColor();
			// ConsoleColor orders blue, green, red from the low bit; ANSI orders red, green, blue.
			int ansi = ((color & 8) == 0 ? 30 : 90) + ((color & 1) << 2 | color & 2 | (color & 4) >> 2);
			Console.WriteLine($"\u001b[{ansi}m[{level,-7}:{sourceName,10}] {data}\u001b[0m");
		}
	}
}
