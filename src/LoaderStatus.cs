using System;

namespace OtherLoader;

/// <summary>
/// Counts the bundles of the current load. Progress runs from 0 to 1, and is 1 with nothing to load.
/// </summary>
internal static class LoaderStatus
{
	private static int _queuedBundles;
	private static int _loadedBundles;
	private static Action<float>? _progressUpdatedReplaying;

	public static event Action<float>? ProgressUpdated;

	/// <summary>
	/// A handler added here hears the current progress at once. It is added first, so it may remove
	/// itself while hearing it.
	/// </summary>
	public static event Action<float> ProgressUpdatedReplaying
	{
		add
		{
			_progressUpdatedReplaying += value;
			value(Progress);
		}
		remove => _progressUpdatedReplaying -= value;
	}

	private static float Progress => _queuedBundles == 0 ? 1 : (float)_loadedBundles / _queuedBundles;

	public static bool IsCurrentlyLoading() => _loadedBundles < _queuedBundles;

	public static void AddBundles(int count)
	{
		// A load that starts after the last one ended counts from zero.
		if (!IsCurrentlyLoading())
			_queuedBundles = _loadedBundles = 0;
		_queuedBundles += count;
		ReportProgress();
	}

	public static void BundleLoaded()
	{
		_loadedBundles++;
		ReportProgress();
	}

	private static void ReportProgress()
	{
		ProgressUpdated?.Invoke(Progress);
		_progressUpdatedReplaying?.Invoke(Progress);
	}
}
