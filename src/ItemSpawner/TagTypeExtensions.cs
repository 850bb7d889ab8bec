using FistVR;

namespace OtherLoader.ItemSpawner;

internal static class TagTypeExtensions
{
	/// <summary>
	/// The tag type under which the spawner keeps mod tags, past the game's own tag types.
	/// </summary>
	public const TagType MOD_TAG_ID = (TagType)100;
}
