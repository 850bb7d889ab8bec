/*
 * Runs a delegate and catches any exception, passing it to an optional handler or else logging it
 * as an error.
 */
using System;
using BepInEx.Logging;

namespace OtherLoader.Common;

internal class ExceptionCatcher
{
	private readonly ManualLogSource _log;
	public ExceptionCatcher(ManualLogSource log) => _log = log;

	public void Run(Action action, Action<Exception>? customHandler = null)
	{
		try
		{
			action();
		}
		catch (Exception ex)
		{
			if (customHandler == null)
				_log.LogError($"Caught unhandled exception: {ex}");
			else
				customHandler(ex);
		}
	}
}
