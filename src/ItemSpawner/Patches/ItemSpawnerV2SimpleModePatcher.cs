using FistVR;
using HarmonyLib;
using UnityEngine;
using OtherLoader.ItemSpawner.CustomCategories;

namespace OtherLoader.ItemSpawner.Patches
{
    /// <summary>
    /// Every prefix here returns true to let the vanilla method run when custom category mode is
    /// off. It returns false to replace the vanilla method while the mode is on.
    /// </summary>
    [HarmonyWrapSafe]
    [HarmonyPatch(typeof(ItemSpawnerV2))]
    internal static class ItemSpawnerV2SimpleModePatcher
    {
        /// <summary>
        /// Reset to vanilla categories mode when a vanilla page button is pressed.
        /// </summary>
        /// <param name="__instance">ItemSpawnerV2 instance</param>
        [HarmonyPrefix]
        [HarmonyPatch("BTN_SetPageMode")]
        private static void BTN_SetPageMode_Prefix(ItemSpawnerV2 __instance)
        {
            var customCategoriesPatchController = __instance.GetComponent<CustomCategoriesController>();
            if (customCategoriesPatchController is null || !customCategoriesPatchController.IsCustomCategoryModeActive)
            {
                return;
            }
            
            customCategoriesPatchController.DisableCustomCategoryMode();
        }

        /// <summary>
        /// Redraw custom tiles when simple tiles are redrawn and custom category mode is enabled.
        /// </summary>
        /// <param name="__instance">ItemSpawnerV2 instance</param>
        /// <returns>true if the vanilla method should run, false otherwise</returns>
        [HarmonyPrefix]
        [HarmonyPatch("RedrawSimpleCanvas")]
        private static bool RedrawSimpleCanvas_Prefix(ItemSpawnerV2 __instance)
        {
            var customCategoriesPatchController = __instance.GetComponent<CustomCategoriesController>();
            if (customCategoriesPatchController is null || !customCategoriesPatchController.IsCustomCategoryModeActive)
            {
                return true;
            }

            // Custom tiles are drawn in place of the vanilla simple tiles, and the vanilla redraw
            // is skipped.
            customCategoriesPatchController.RedrawCustomTiles();

            return false;
        }

        /// <summary>
        /// Open custom category folder if active, otherwise vanilla category.
        /// </summary>
        /// <param name="__instance">ItemSpawnerV2 instance</param>
        /// <returns>true if the vanilla method should run, false otherwise</returns>
        [HarmonyPrefix]
        [HarmonyPatch("SimpleSelectTile")]
        private static bool SimpleSelectTile_Prefix(ItemSpawnerV2 __instance, int i)
        {
            var customCategoriesPatchController = __instance.GetComponent<CustomCategoriesController>();
            if (customCategoriesPatchController is null || !customCategoriesPatchController.IsCustomCategoryModeActive)
            {
                return true;
            }

            // The vanilla tile index is passed straight to the controller.
            customCategoriesPatchController.HandleClickOnTile(i);

            return false;
        }

        /// <summary>
        /// Open parent custom category folder if active and not on root, otherwise vanilla category.
        /// </summary>
        /// <param name="__instance">ItemSpawnerV2 instance</param>
        /// <returns>true if the vanilla method should run, false otherwise</returns>
        [HarmonyPrefix]
        [HarmonyPatch("SimpleGoBack")]
        private static bool SimpleGoBack_Prefix(ItemSpawnerV2 __instance)
        {
            var customCategoriesPatchController = __instance.GetComponent<CustomCategoriesController>();
            if (customCategoriesPatchController is null || !customCategoriesPatchController.IsCustomCategoryModeActive)
            {
                return true;
            }

            // Whether going back leaves the root is decided by the controller. The vanilla back
            // action never runs in custom mode.
            customCategoriesPatchController.GoToParentCategory();

            return false;
        }

        /// <summary>
        /// Go to the next custom category page if custom category mode is active.
        /// </summary>
        /// <param name="__instance">ItemSpawnerV2 instance</param>
        /// <returns>true if the vanilla method should run, false otherwise</returns>
        [HarmonyPrefix]
        [HarmonyPatch("SimpleNextPage")]
        private static bool SimpleNextPage_Prefix(ItemSpawnerV2 __instance)
        {
            var customCategoriesPatchController = __instance.GetComponent<CustomCategoriesController>();
            if (customCategoriesPatchController is null || !customCategoriesPatchController.IsCustomCategoryModeActive)
            {
                return true;
            }

            customCategoriesPatchController.GoToNextPage();

            return false;
        }

        /// <summary>
        /// Go to the previous custom category page if custom category mode is active.
        /// </summary>
        /// <param name="__instance">ItemSpawnerV2 instance</param>
        /// <returns>true if the vanilla method should run, false otherwise</returns>
        [HarmonyPrefix]
        [HarmonyPatch("SimplePrevage")]
        private static bool SimplePrevage_Prefix(ItemSpawnerV2 __instance)
        {
            var customCategoriesPatchController = __instance.GetComponent<CustomCategoriesController>();
            if (customCategoriesPatchController is null || !customCategoriesPatchController.IsCustomCategoryModeActive)
            {
                return true;
            }

            customCategoriesPatchController.GoToPreviousPage();

            return false;
        }
    }
}
