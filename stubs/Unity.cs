// Stand-in for Unity (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement), which cannot run
// here: a plain GameObject tree with components, a frame loop (Frame.Run) that calls Awake, Start,
// Update and OnGUI and steps coroutines, scene loads, IMGUI buttons clicked by label, and asset
// bundles read from plain JSON files. Nothing is rendered. Only the members the plug-in calls.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public enum HideFlags { None, HideAndDontSave = 61 }
	public enum TextAnchor { MiddleLeft = 3 }
	public enum TextureFormat { RGBA32 = 4 }

	public struct Vector2(float x, float y)
	{
		public float x = x, y = y;
	}

	public struct Vector3(float x, float y, float z)
	{
		public float x = x, y = y, z = z;
		public static Vector3 zero => new(0, 0, 0);
		public static Vector3 one => new(1, 1, 1);
		public static Vector3 operator *(Vector3 v, float f) => new(v.x * f, v.y * f, v.z * f);
	}

	public struct Quaternion
	{
		public static Quaternion identity => default;
	}

	public struct Color(float r, float g, float b, float a = 1)
	{
		public float r = r, g = g, b = b, a = a;
		public static Color black => new(0, 0, 0);
	}

	public struct Rect(float x, float y, float width, float height)
	{
		public float x = x, y = y, width = width, height = height;
	}

	public static class Mathf
	{
		public static int RoundToInt(float f) => (int)Math.Round(f);
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1920 by 1080, unlike Unity, which gives the current window size.
		/// </summary>
		public static int width => 1920;
		public static int height => 1080;
	}

	public class Object
	{
		public string name = "";
		public HideFlags hideFlags;
		internal bool Destroyed;

		public int GetInstanceID() => RuntimeHelpers.GetHashCode(this);

		// As in Unity, a destroyed object equals null.
		public static bool operator ==(Object? a, Object? b) =>
			a is null || a.Destroyed ? b is null || b.Destroyed : ReferenceEquals(a, b);
		public static bool operator !=(Object? a, Object? b) => !(a == b);
		public static implicit operator bool(Object? o) => o != null;

		internal Object Copy() => (Object)MemberwiseClone();

		public static GameObject Instantiate(GameObject original, Transform parent) => original.Clone(parent);

		/// <summary>
		/// Destruction happens at once, unlike Unity, which defers it to the end of the current
		/// frame.
		/// </summary>
		public static void Destroy(Object target)
		{
			if (target is Component component)
				component.gameObject.Components.Remove(component);
			if (target is GameObject gameObject)
			{
				gameObject.transform.SetParent(null);
				foreach (GameObject o in gameObject.Subtree())
				{
					GameObject.All.Remove(o);
					o.Components.ForEach(c => c.Destroyed = true);
					o.Destroyed = true;
				}
			}
			target.Destroyed = true;
		}

		/// <summary>
		/// A component passed here throws an InvalidCastException, unlike Unity, which keeps that
		/// component's GameObject.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) => ((GameObject)target).Persistent = true;

		/// <summary>
		/// Components on inactive GameObjects are included, unlike Unity, which leaves them out.
		/// </summary>
		public static T[] FindObjectsOfType<T>() => GameObject.All.SelectMany(g => g.Components).OfType<T>().ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; } = null!;
		public Transform transform => gameObject.transform;
		public T? GetComponent<T>() where T : class => gameObject.GetComponent<T>();
		public T? GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
	}

	public class MonoBehaviour : Component
	{
		internal bool Started;

		internal void Call(string message)
		{
			try
			{
				GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine(e.InnerException);
			}
		}

		/// <summary>Runs the routine to its first yield now, and on from there one step a frame.</summary>
		public void StartCoroutine(IEnumerator routine)
		{
			var stack = new Stack<IEnumerator>([routine]);
			Frame.Step(stack);
			if (stack.Count > 0)
				Frame.Coroutines.Add(stack);
		}
	}

	/// <summary>The host's game loop.</summary>
	public static class Frame
	{
		internal static readonly List<Stack<IEnumerator>> Coroutines = new();

		/// <summary>Runs one frame and tells whether coroutines are still running.</summary>
		public static bool Run()
		{
			// Start, Update and OnGUI also reach behaviours on inactive GameObjects, and OnGUI
			// runs once a frame, unlike Unity, which skips inactive objects and may call OnGUI
			// several times a frame.
			foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.Started))
			{
				behaviour.Started = true;
				behaviour.Call("Start");
			}
			foreach (string message in new[] { "Update", "OnGUI" })
				foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b))
					behaviour.Call(message);
			Coroutines.ToList().ForEach(Step);
			Coroutines.RemoveAll(routine => routine.Count == 0);
			return Coroutines.Count > 0;
		}

		/// <summary>A yielded IEnumerator runs as a nested routine; anything else waits a frame.</summary>
		internal static void Step(Stack<IEnumerator> routine)
		{
			try
			{
				IEnumerator top = routine.Peek();
				if (!top.MoveNext())
					routine.Pop();
				else if (top.Current is IEnumerator nested)
					routine.Push(nested);
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				routine.Clear();
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> All = new();
		internal readonly List<Component> Components = new();
		internal bool Persistent;

		public GameObject(string name)
		{
			this.name = name;
			// Every GameObject gets a RectTransform here, unlike Unity, which gives a plain
			// Transform to an object made with new GameObject.
			transform = AddComponent<RectTransform>();
			All.Add(this);
		}

		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public void SetActive(bool value) => activeSelf = value;

		/// <summary>
		/// Only the object's own active flag is checked and a path is not split, unlike Unity,
		/// which needs the object active in the hierarchy and accepts a path.
		/// </summary>
		public static GameObject? Find(string name) => All.FirstOrDefault(g => g.name == name && g.activeSelf);

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type)!;
			Attach(component);
			return component;
		}

		private void Attach(Component component)
		{
			component.gameObject = this;
			Components.Add(component);
			if (component is MonoBehaviour behaviour)
			{
				behaviour.Started = false;
				behaviour.Call("Awake");
			}
		}

		public T? GetComponent<T>() where T : class => Components.OfType<T>().FirstOrDefault();

		public T? GetComponentInChildren<T>() where T : class =>
			GetComponent<T>() ?? transform.Cast<Transform>()
			                              .Select(child => child.gameObject.GetComponentInChildren<T>())
			                              .FirstOrDefault(found => found != null);

		internal IEnumerable<GameObject> Subtree() =>
			transform.Cast<Transform>().SelectMany(child => child.gameObject.Subtree()).Prepend(this);

		internal GameObject Clone(Transform? parent)
		{
			// The copy keeps the original's name, unlike Unity, which appends (Clone).
			var copy = new GameObject(name) { activeSelf = activeSelf };
			copy.transform.SetParent(parent);
			foreach (Component component in Components.Where(c => c != transform))
				copy.Attach((Component)component.Copy());
			foreach (Transform child in transform)
				child.gameObject.Clone(copy.transform);
			return copy;
		}
	}

	public class Transform : Component, IEnumerable
	{
		private readonly List<Transform> _children = new();
		public Transform? parent { get; private set; }
		/// <summary>
		/// position does not follow localPosition or the parents, unlike Unity, where it is derived
		/// from them.
		/// </summary>
		public Vector3 position, localPosition, localEulerAngles, localScale = Vector3.one;
		public Quaternion localRotation;

		public void SetParent(Transform? newParent)
		{
			parent?._children.Remove(this);
			parent = newParent;
			newParent?._children.Add(this);
		}

		public void SetAsFirstSibling()
		{
			parent!._children.Remove(this);
			parent._children.Insert(0, this);
		}

		public Transform? Find(string path) =>
			path.Split('/').Aggregate((Transform?)this, (t, part) => t?._children.FirstOrDefault(c => c.gameObject.name == part));

		public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public class Canvas : Component;

	public class BoxCollider : Component
	{
		public Vector3 size;
	}

	public class Font : Object;

	public class Texture2D(int width, int height) : Object
	{
		public int width = width, height = height;

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

		public void SetPixel(int x, int y, Color color) { }
		public void Apply() { }

		/// <summary>Takes the size from a PNG's header; pixels are not kept, as nothing is rendered.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
				return false;
			width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
			height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
			return true;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture = null!;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new() { texture = texture };
	}

	public class AsyncOperation
	{
		public bool isDone => true;
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle? assetBundle { get; internal set; }
	}

	/// <summary>A bundle is a JSON object that lists its assets in an array under each type's name.</summary>
	public class AssetBundle : Object
	{
		private static readonly JsonSerializerOptions Options = new() { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
		private JsonObject _assets = new();

		/// <summary>A missing or unreadable file gives no bundle.</summary>
		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			try
			{
				return new() { assetBundle = new AssetBundle { _assets = JsonNode.Parse(File.ReadAllText(path))!.AsObject() } };
			}
			catch (Exception)
			{
				return new();
			}
		}

		/// <summary>
		/// Assets are found by their exact type name, so a subclass listed under its own name is
		/// not returned, unlike Unity.
		/// </summary>
		public T[] LoadAllAssets<T>() => _assets[typeof(T).Name]?.Deserialize<T[]>(Options) ?? [];
	}

	public class GUIStyleState
	{
		public Texture2D? background;
	}

	public class GUIStyle
	{
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { }
		public GUIStyleState normal = new(), focused = new(), active = new(), onNormal = new(), onFocused = new(), onActive = new();
		public int fontSize;
	}

	public class GUISkin
	{
		public GUIStyle window = new(), label = new(), button = new();
	}

	public class GUILayoutOption;

	public static class GUI
	{
		internal static string? PendingClick;
		public static GUISkin skin { get; } = new();

		/// <summary>The host's part: the IMGUI button with this label is clicked on the next OnGUI.</summary>
		public static void Click(string label) => PendingClick = label;

		public static Rect ModalWindow(int id, Rect clientRect, Action<int> func, string text, GUIStyle style)
		{
			func(id);
			return clientRect;
		}
	}

	public static class GUILayout
	{
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition) => scrollPosition;
		public static void EndScrollView() { }
		public static void FlexibleSpace() { }
		public static void Label(string text, GUIStyle style) { }
		public static GUILayoutOption Width(float width) => new();
		public static GUILayoutOption Height(float height) => new();

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			if (GUI.PendingClick != text)
				return false;
			GUI.PendingClick = null;
			return true;
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
		public Font? font;
		public int fontSize;
		public TextAnchor alignment;
		public Color color;
	}

	public class Image : Component
	{
		public enum Type { Simple, Sliced }
		public Sprite? sprite;
		public Color color;
		public Type type;
	}

	public class Button : Component
	{
		public class ButtonClickedEvent
		{
			private Action? _listeners;
			public void AddListener(Action call) => _listeners += call;
			public void Invoke() => _listeners?.Invoke();
		}

		public ButtonClickedEvent onClick = new();
	}

	public class Toggle : Component
	{
		public class ToggleEvent
		{
			private Action<bool>? _listeners;
			public void AddListener(Action<bool> call) => _listeners += call;
			public void Invoke(bool value) => _listeners?.Invoke(value);
		}

		/// <summary>
		/// Setting isOn does not invoke onValueChanged, unlike Unity's Toggle.
		/// </summary>
		public bool isOn;
		public ToggleEvent onValueChanged = new();
	}

	public class Shadow : Component
	{
		public Color effectColor;
		public Vector2 effectDistance;
	}

	public class Outline : Shadow;
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		private static Scene _activeScene;
		public static event Action<Scene, LoadSceneMode>? sceneLoaded;
		public static Scene GetActiveScene() => _activeScene;

		/// <summary>Destroys what the last scene did not keep, then builds and enters the named scene.</summary>
		public static void LoadScene(string sceneName, Action? build = null)
		{
			foreach (GameObject root in GameObject.All.Where(g => g.transform.parent == null && !g.Persistent).ToList())
				Object.Destroy(root);
			_activeScene = new Scene { name = sceneName };
			build?.Invoke();
			sceneLoaded?.Invoke(_activeScene, LoadSceneMode.Single);
		}
	}
}
