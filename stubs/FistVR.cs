// Stand-in for the game's own code (namespace FistVR), which cannot run here: its item data, the
// object dictionary, and an item spawner that builds the objects the plug-in looks up by name and
// whose patched methods have plain bodies. Game.EnterMainMenu and Game.OpenItemSpawner are the
// host's part. Only the members the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace FistVR
{
	public enum TagType { Category }

	public class FVRObject : UnityEngine.Object
	{
		public enum ObjectCategory
		{
			Uncategorized, Firearm, Magazine, Clip, Cartridge, Attachment, SpeedLoader, Thrown, MeleeWeapon,
			Explosive, SimpleLaserProjectile, BulletLaserProjectile, FlareGun, FlareGunTopLoad, ObjectLauncher,
			BeltBox, MountedAttachment, KineticProjectile, BigKineticProjectile,
		}

		public string ItemID = "";
		public ObjectCategory Category;
		public Dictionary<TagType, List<string>> Tags = new();
	}

	public class ItemSpawnerID : UnityEngine.Object
	{
		public string ItemID = "", DisplayName = "";
		public FVRObject? MainObject;
		public List<string> SecondaryIDs = new();
		public List<ItemSpawnerID> Secondaries = new();
	}

	public class ItemSpawnerCategoryDefinitionsV2
	{
		public class SpawnerTagGroup
		{
			public string Tag = "";
		}

		public class SpawnerPage
		{
			public ItemSpawnerV2.PageMode Page;
			public List<SpawnerTagGroup>? TagGroups;
		}

		public List<SpawnerPage> Pages = new();
	}

	public static class IM
	{
		public static readonly Dictionary<string, FVRObject> OD = new();
		public static readonly Dictionary<string, ItemSpawnerID> SpawnerIDs = new();
		public static ItemSpawnerCategoryDefinitionsV2 CatDef { get; } = new();
	}

	public class AnvilCallback<T>(AsyncOperation request, object? dependency) : IEnumerator where T : UnityEngine.Object
	{
		public T? Result => (request as AssetBundleCreateRequest)?.assetBundle as T;
		public bool MoveNext() => !request.isDone;
		public object? Current => null;
		public void Reset() { }
	}

	public static class SM
	{
		public enum GlobalUISound { Close }

		/// <summary>No sound is played here.</summary>
		public static void PlayGlobalUISound(GlobalUISound sound, Vector3 position) { }
	}

	public class FVRViveHand : MonoBehaviour;

	public class FVRPointableButton : MonoBehaviour
	{
		public List<FVRViveHand> PointingHands = new();
	}

	public class FVRPhysicalObject : MonoBehaviour
	{
		public List<FVRFireArmAttachment> Attachments = new();

		/// <summary>Nothing holds other objects here.</summary>
		public List<FVRPhysicalObject> GetContainedObjectsRecursively() => new();
	}

	public class FVRFireArmAttachment : FVRPhysicalObject;

	public class FVRFireArmMagazine : FVRPhysicalObject;

	public class FVRFireArm : FVRPhysicalObject
	{
		public class SecondaryMagazineSlot
		{
			public FVRFireArmMagazine? Magazine;
		}

		public FVRFireArmMagazine? Magazine;
		public SecondaryMagazineSlot[] SecondaryMagazineSlots = [];
	}

	public class ItemSpawnerV2 : MonoBehaviour
	{
		public enum PageMode { MainMenu, Firearms }

		public PageMode PMode;
		public GameObject GO_SimpleTiles_BackButton = null!;
		public readonly List<GameObject> SimpleTiles = new();
		public Dictionary<PageMode, Dictionary<TagType, List<string>>> m_selectedTags = new();
		/// <summary>The object in the player's hand, and the item selected for spawning.</summary>
		public FVRObject? HeldObject;
		public string? SelectedID;

		private void Awake()
		{
			Transform canvas = Child(transform, "Canvas", typeof(Canvas)).transform;
			Transform topBar = Child(canvas, "0_TopBar", typeof(Image)).transform;
			GameObject firearms = ButtonObject(topBar, "BTN_Cat_1_Firearms", () => BTN_SetPageMode(PageMode.Firearms));
			firearms.AddComponent<BoxCollider>();
			firearms.AddComponent<FVRPointableButton>();
			Child(firearms.transform, "Backing", typeof(Image)).transform.SetAsFirstSibling();
			GO_SimpleTiles_BackButton = ButtonObject(canvas, "GO_SimpleTiles_BackButton", SimpleGoBack);
			for (int i = 0; i < 8; i++)
			{
				int tile = i;
				SimpleTiles.Add(ButtonObject(canvas, "SimpleTile_" + i, () => SimpleSelectTile(tile)));
			}
		}

		private static GameObject Child(Transform parent, string name, params Type[] components)
		{
			var child = new GameObject(name);
			child.transform.SetParent(parent);
			foreach (Type type in components)
				child.AddComponent(type);
			return child;
		}

		private static GameObject ButtonObject(Transform parent, string name, Action onClick)
		{
			GameObject button = Child(parent, name, typeof(Button));
			button.GetComponent<Button>()!.onClick.AddListener(onClick);
			Child(button.transform, "Text", typeof(Text));
			return button;
		}

		private void Start() { }

		public void BTN_SetPageMode(PageMode mode)
		{
			PMode = mode;
			RedrawSimpleCanvas();
		}

		/// <summary>The game here has no items of its own to show.</summary>
		public void RedrawSimpleCanvas() => SimpleTiles.ForEach(tile => tile.SetActive(false));

		public void RedrawStandardCanvases() { }
		public void SimpleSelectTile(int i) { }
		public void SimpleGoBack() { }
		public void SimpleNextPage() { }
		public void SimplePrevage() { }

		public void SelectTagsOnHeldObject()
		{
			if (HeldObject != null)
				m_selectedTags[PMode] = HeldObject.Tags.ToDictionary(tags => tags.Key, tags => new List<string>(tags.Value));
		}
	}

	/// <summary>The host's part: the scenes the player enters and the spawners they open.</summary>
	public static class Game
	{
		public static void EnterMainMenu() => SceneManager.LoadScene("MainMenu3", () =>
		{
			var menu = new GameObject("MainMenu");
			var title = new GameObject("Label_Description_1_Title (5)");
			title.transform.SetParent(menu.transform);
			title.AddComponent<Text>();
		});

		public static ItemSpawnerV2 OpenItemSpawner() => new GameObject("ItemSpawner").AddComponent<ItemSpawnerV2>();
	}
}
