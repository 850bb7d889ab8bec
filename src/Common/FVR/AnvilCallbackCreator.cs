/*
 * Wraps an asynchronous asset bundle load from a full path in an AnvilCallback.
 */
using FistVR;
using UnityEngine;

namespace OtherLoader.Common.FVR;

internal static class AnvilCallbackCreator
{
	public static AnvilCallback<AssetBundle> FromAssetBundle(string fullBundlePath) => new(
		AssetBundle.LoadFromFileAsync(fullBundlePath),
		null
	);
}
