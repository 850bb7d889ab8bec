/*
 * Sorts FVRObject items into five groups by checking Category against fixed arrays: firearms,
 * ammo, attachments, explosives and melee. The arrays share no category, so at most one of the
 * five checks is true for an object. Misc is whatever falls in none of them, so adding a category
 * to any array also removes it from misc.
 */
using System.Linq;
using FistVR;

namespace OtherLoader.Common.FVR;

internal static class FVRObjectExtensions
{
	/// <summary>
	/// Thrown items and laser projectiles count as firearms here.
	/// </summary>
	private static readonly FVRObject.ObjectCategory[] FirearmCategories =
	{
		FVRObject.ObjectCategory.Firearm,
		FVRObject.ObjectCategory.SimpleLaserProjectile,
		FVRObject.ObjectCategory.BulletLaserProjectile,
		FVRObject.ObjectCategory.Thrown,
	};

	private static readonly FVRObject.ObjectCategory[] AmmoCategories =
	{
		FVRObject.ObjectCategory.Magazine,
		FVRObject.ObjectCategory.Cartridge,
		FVRObject.ObjectCategory.SpeedLoader,
		FVRObject.ObjectCategory.Clip,
	};

	private static readonly FVRObject.ObjectCategory[] AttachmentCategories =
	{
		FVRObject.ObjectCategory.Attachment,
		FVRObject.ObjectCategory.MountedAttachment,
	};

	/// <summary>
	/// Flare guns, object launchers and belt boxes are grouped with explosives rather than firearms
	/// or ammo.
	/// </summary>
	private static readonly FVRObject.ObjectCategory[] ExplosivesCategories =
	{
		FVRObject.ObjectCategory.Explosive,
		FVRObject.ObjectCategory.FlareGun,
		FVRObject.ObjectCategory.FlareGunTopLoad,
		FVRObject.ObjectCategory.ObjectLauncher,
		FVRObject.ObjectCategory.BeltBox,
	};

	/// <summary>
	/// Kinetic projectiles of both sizes fall under melee.
	/// </summary>
	private static readonly FVRObject.ObjectCategory[] MeleeCategories =
	{
		FVRObject.ObjectCategory.MeleeWeapon,
		FVRObject.ObjectCategory.KineticProjectile,
		FVRObject.ObjectCategory.BigKineticProjectile,
	};

	/// <summary>
	/// Each check is a linear Contains over a small array.
	/// </summary>
	public static bool IsFirearm(this FVRObject fvrObject) => FirearmCategories.Contains(fvrObject.Category);
	public static bool IsAmmo(this FVRObject fvrObject) => AmmoCategories.Contains(fvrObject.Category);
	public static bool IsAttachment(this FVRObject fvrObject) => AttachmentCategories.Contains(fvrObject.Category);
	public static bool IsExplosive(this FVRObject fvrObject) => ExplosivesCategories.Contains(fvrObject.Category);
	public static bool IsMelee(this FVRObject fvrObject) => MeleeCategories.Contains(fvrObject.Category);
	/// <summary>
	/// Example: Category Magazine makes IsAmmo true, so the chain stops after two checks and IsMisc
	/// returns false.
	/// </summary>
	public static bool IsMisc(this FVRObject fvrObject) => !fvrObject.IsFirearm()
	                                                       && !fvrObject.IsAmmo()
	                                                       && !fvrObject.IsAttachment()
	                                                       && !fvrObject.IsExplosive()
	                                                       && !fvrObject.IsMelee();
}
