/*
 * When the config option is on, this patch stops "select tags on held object" from changing the
 * mod-tag selection of the spawner's current page. The prefix saves a copy of the page's mod-tag
 * list in Harmony's __state. The postfix then restores that copy, or removes the mod-tag key if
 * the prefix found none, and redraws the canvases. Both methods read the selection for the
 * spawner's current PMode.
 */
using FistVR;
using HarmonyLib;
using OtherLoader.Logging;
using System.Collections.Generic;
using UnityEngine;

namespace OtherLoader.ItemSpawner.Patches
{
    [HarmonyWrapSafe]
    [HarmonyPatch(typeof(ItemSpawnerV2))]
    internal static class ItemSpawnerV2TagsFromHeldPatcher
    {
        [HarmonyPrefix]
        [HarmonyPatch("SelectTagsOnHeldObject")]
        private static void SelectTagsOnHeldObject_Prefix(ItemSpawnerV2 __instance, ref List<string>? __state)
        {
            if (!PluginConfig.PreventSelectingModTagsFromHeldObject.Value)
            {
                return;
            }

            // A null result, or a page without a mod-tag key, leaves __state null. The postfix
            // reads that as "no mod tags before" and removes the key.
            var selectedTags = GetSelectedTagsForCurrentPage(__instance);
            if (selectedTags == null)
            {
                OtherLogger.Log("No tags selected in prefix", LogTag.ItemSpawnerPatches);
                return;
            }

            if (!selectedTags.TryGetValue(TagTypeExtensions.MOD_TAG_ID, out var modTags))
            {
                OtherLogger.Log("No ModTags selected in prefix", LogTag.ItemSpawnerPatches);
                return;
            }

            OtherLogger.Log($"Saving ModTags to state count: {modTags.Count}", LogTag.ItemSpawnerPatches);
            // The list is copied so that the saved snapshot does not change with any later edits
            // to the original list.
            __state = new List<string>(modTags);
        }


        [HarmonyPostfix]
        [HarmonyPatch("SelectTagsOnHeldObject")]
        private static void SelectTagsOnHeldObject_Postfix(ItemSpawnerV2 __instance, List<string>? __state)
        {
            if (!PluginConfig.PreventSelectingModTagsFromHeldObject.Value)
            {
                return;
            }

            var selectedTags = GetSelectedTagsForCurrentPage(__instance);
            if (selectedTags == null)
            {
                return;
            }

            // check if key is missing which can cause issue down the line in certain cases
            if (!selectedTags.ContainsKey(TagTypeExtensions.MOD_TAG_ID))
            {
                // With no mod-tag key after the original method runs, there is nothing to restore
                // or remove, and no redraw takes place.
                return;
            }
        
            if (__state == null)
            {
                OtherLogger.Log($"Removing ModTag key from selected tags", LogTag.ItemSpawnerPatches);
                // remove the ModTag key if it wasn't present before to avoid issues down the line
                selectedTags.Remove(TagTypeExtensions.MOD_TAG_ID);
            }
            else
            {
                OtherLogger.Log($"Restoring ModTags from state count: {__state.Count}", LogTag.ItemSpawnerPatches);
                // restore old ModTags from state
                selectedTags[TagTypeExtensions.MOD_TAG_ID] = __state;
            }

            // redraw tags after prevented tags were added
            __instance.RedrawStandardCanvases();
        }

        /// <summary>
        /// Returns null when m_selectedTags has no entry for the spawner's current PMode.
        /// </summary>
        private static Dictionary<TagType, List<string>>? GetSelectedTagsForCurrentPage(ItemSpawnerV2 itemSpawner)
        {
            return itemSpawner.m_selectedTags.TryGetValue(itemSpawner.PMode, out var selectedTags) ? selectedTags : null;
        }
    }
}
