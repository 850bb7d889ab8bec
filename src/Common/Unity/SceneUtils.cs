/*
 * Runs an action on each active instance of a MonoBehaviour type, catching errors per instance so
 * one failure doesn't stop the rest.
 */
using UnityEngine;

namespace OtherLoader.Common.Unity;

internal static class SceneUtils
{
	public static void RunOnAllInstancesOfType<T>(System.Action<T>? action, ExceptionCatcher catcher)
		where T : MonoBehaviour
	{
		foreach (T behaviour in Object.FindObjectsOfType<T>())
		{
			catcher.Run(() => { action?.Invoke(behaviour); });
		}
	}
}
