/*
 * Gathers the physical objects attached to or held by a physical object into one flat list,
 * skipping null collections and null entries.
 */
using System.Collections.Generic;
using FistVR;

namespace OtherLoader.Common.FVR;

internal static class FVRPhysicalObjectExtensions
{
	public static IEnumerable<FVRPhysicalObject> GetAllChildPhysicalObjectsRecursively(
		this FVRPhysicalObject physicalObj)
	{
		// Built eagerly, so the order is attachments, then the main magazine, then secondary
		// magazines, then contained objects.
		var objects = new List<FVRPhysicalObject>();

		if (physicalObj.Attachments != null)
		{
			foreach (FVRFireArmAttachment attachment in physicalObj.Attachments)
			{
				if (attachment != null)
				{
					objects.Add(attachment);
				}
			}
		}

		// Only firearms add magazines; any other physical object contributes just attachments and
		// contained objects.
		if (physicalObj is FVRFireArm fireArm)
		{
			FVRFireArmMagazine magazine = fireArm.Magazine;
			if (magazine != null)
			{
				objects.Add(magazine);
			}

			if (fireArm.SecondaryMagazineSlots != null)
			{
				foreach (FVRFireArm.SecondaryMagazineSlot secondaryMagazineSlot in fireArm.SecondaryMagazineSlots)
				{
					if (secondaryMagazineSlot.Magazine != null)
					{
						objects.Add(secondaryMagazineSlot.Magazine);
					}
				}
			}
		}

		// This game call already walks nested contents, so no recursion is done here.
		List<FVRPhysicalObject> containedObjectsRecursively = physicalObj.GetContainedObjectsRecursively();
		if (containedObjectsRecursively != null)
		{
			foreach (FVRPhysicalObject containedObject in containedObjectsRecursively)
			{
				if (containedObject != null)
				{
					objects.Add(containedObject);
				}
			}
		}

		return objects;
	}
}
