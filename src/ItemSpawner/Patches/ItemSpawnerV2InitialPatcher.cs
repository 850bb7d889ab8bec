/*
 * Adds custom buttons and a loading label to each item spawner when its Start runs. The postfix
 * clones the spawner's top bar into an empty container and fills it with two buttons. The custom
 * categories button passes clicks to a CustomCategoriesController that is attached to the same
 * spawner, and that controller's presence also marks the spawner as already patched. A progress
 * label is kept in a static field, which OnLoaderProgress updates from
 * LoaderStatus.ProgressUpdatedReplaying until progress reaches 1. The settings button spawns a
 * panel at the first hand pointing at it.
 */
using FistVR;
using HarmonyLib;
using OtherLoader.Logging;
using OtherLoader.ItemSpawner.CustomCategories;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace OtherLoader.ItemSpawner.Patches
{
    [HarmonyWrapSafe]
    [HarmonyPatch(typeof(ItemSpawnerV2))]
    internal static class ItemSpawnerV2InitialPatcher
    {
        /// <summary>
        /// Shared by the container, the custom categories button, its Backing child and its
        /// collider, so their visual size and hit area stay the same.
        /// </summary>
        private static readonly Vector2 CustomCategoriesButtonDimensions = new Vector2(380, 80);
        /// <summary>
        /// Square size used for the settings button, its Backing child, its icon and the extra
        /// Backing2 image.
        /// </summary>
        private static readonly Vector2 SettingsButtonDimensions = new Vector2(80, 80);

        /// <summary>
        /// Holds the label made by the most recent Start postfix. OnLoaderProgress does nothing
        /// while it is null.
        /// </summary>
        private static GameObject? _loadingTextGameO;

        [HarmonyPriority(Priority.High)]
        [HarmonyPostfix]
        [HarmonyPatch("Start")]
        private static void Start_Postfix_CreateCustomCategoriesButton(ItemSpawnerV2 __instance)
        {
            // The whole setup runs inside OtherLoader.ExceptionCatcher.Run instead of directly in
            // the postfix body.
            OtherLoader.ExceptionCatcher.Run(() =>
            {
                // The controller is added only after the custom categories button is fully built,
                // so finding it here means an earlier run got that far. Returning early stops a
                // second set of buttons from being made.
                var customCategoriesController = __instance.GetComponent<CustomCategoriesController>();
                if (customCategoriesController)
                {
                    return;
                }

                var canvas = __instance.GetComponentInChildren<Canvas>();
                if (canvas == null)
                {
                    OtherLogger.LogError("Canvas not found");
                    return;
                }

                // The top bar serves three roles: it is cloned as the container, it holds the
                // template button, and its Image is copied as the settings button's extra backing.
                var root = __instance.transform.Find("Canvas/0_TopBar");
                if (root == null)
                {
                    OtherLogger.LogError("0_TopBar not found");
                    return;
                }

                var topBar = root.gameObject;

                // Create UI container
                var uiContainer = UnityEngine.Object.Instantiate(topBar, canvas.transform);
                // Cloning copies the top bar's child buttons too, so they are removed here,
                // leaving an empty object that keeps the top bar's own components. Unity defers
                // Destroy to the end of the frame, so removing children while iterating them does
                // not disturb the loop.
                foreach (Transform child in uiContainer.transform)
                {
                    UnityEngine.Object.Destroy(child.gameObject);
                }

                uiContainer.name = "OtherLoaderUIContainer";
                uiContainer.transform.localScale = Vector3.one;
                // Fixed canvas-local coordinates. The loading label later uses the same y of 565
                // with x = 810.
                uiContainer.transform.localPosition = new Vector3(-715, 565, 0);
                var uiContainerRectTransform = uiContainer.GetComponent<RectTransform>();
                if (uiContainerRectTransform != null)
                {
                    uiContainerRectTransform.sizeDelta = CustomCategoriesButtonDimensions;
                }

                // The Firearms category button is cloned as the template for both new buttons. It
                // is looked up under the top bar itself, not under the emptied clone.
                var templateButton = root.Find("BTN_Cat_1_Firearms")?.gameObject;
                if (templateButton == null)
                {
                    OtherLogger.LogWarning("templateButton is null, attempting to use fallback");
                    // fall back to the simple tiles back button
                    templateButton = __instance.GO_SimpleTiles_BackButton;
                }

                // Destroying the container here means a failed run leaves no empty container
                // behind on the canvas.
                if (templateButton == null)
                {
                    OtherLogger.LogError("templateButton fallback is null");
                    UnityEngine.Object.Destroy(uiContainer);
                    return;
                }

                var button = UnityEngine.Object.Instantiate(templateButton, uiContainer.transform);
                button.name = "BTN_OtherLoaderCustomCategories";
                button.transform.localScale = Vector3.one;
                button.transform.localPosition = Vector3.zero;

                var rectTransform = button.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    rectTransform.sizeDelta = CustomCategoriesButtonDimensions;
                }

                // Only x and y change and the original depth z is kept, so the pointer hit area
                // matches the new 380x80 size.
                var boxCollider = button.GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    boxCollider.size = new Vector3(CustomCategoriesButtonDimensions.x, CustomCategoriesButtonDimensions.y, boxCollider.size.z);
                }

                // The Backing child is re-centred and resized so the background covers the resized
                // button.
                var bgContainer = button.transform.Find("Backing");
                if (bgContainer == null)
                {
                    OtherLogger.LogWarning("Backing of button not found, ignoring...");
                }
                else
                {
                    var bgContainerGameO = bgContainer.gameObject;
                    bgContainerGameO.transform.localScale = Vector3.one;
                    bgContainerGameO.transform.localPosition = Vector3.zero;
                    var backingRectTransform = bgContainerGameO.GetComponent<RectTransform>();
                    if (backingRectTransform != null)
                    {
                        backingRectTransform.sizeDelta = CustomCategoriesButtonDimensions;
                    }
                }

                var textComponent = button.GetComponentInChildren<Text>();
                // Text and Button failures destroy the whole container, which also removes the
                // already built button. No controller has been added at this point, so a later
                // Start will try again.
                if (textComponent == null)
                {
                    OtherLogger.LogError("Text component not found");
                    UnityEngine.Object.Destroy(uiContainer);
                    return;
                }

                textComponent.text = PluginAssets.CustomCategoriesButtonLabel();

                Button buttonComponent = button.GetComponent<Button>();
                if (buttonComponent == null)
                {
                    OtherLogger.LogError("Button component not found");
                    UnityEngine.Object.Destroy(uiContainer);
                    return;
                }

                // Assigning a new event drops any listeners cloned from the template, so a click
                // runs only the custom categories handler and not the template's original action.
                buttonComponent.onClick = new Button.ButtonClickedEvent();
                buttonComponent.onClick.AddListener(() => OnCustomCategoriesButtonClicked(__instance));
                button.SetActive(true);

                // HideAndDontSave hides the controller from the hierarchy and keeps it out of
                // saving. Initialize gets both the spawner and the new button.
                var customCategoriesControllerComponent = __instance.gameObject.AddComponent<CustomCategoriesController>();
                customCategoriesControllerComponent.hideFlags = HideFlags.HideAndDontSave;
                customCategoriesControllerComponent.Initialize(__instance, button);

                OtherLogger.Log("Custom categories button and controller patched into ItemSpawnerV2", LogTag.ItemSpawnerPatches);

                // The label is built after the controller exists, so if anything fails from here
                // on, the early return at the top blocks a retry on the next Start.
                _loadingTextGameO = new GameObject("OtherLoaderUILoadingText");
                _loadingTextGameO.transform.SetParent(canvas.transform);
                _loadingTextGameO.transform.localScale = Vector3.one;
                _loadingTextGameO.transform.localPosition = new Vector3(810, 565, 0);
                _loadingTextGameO.transform.localRotation = Quaternion.identity;
                
                // The font is borrowed from the game's own UI so the label matches it. Without the
                // back button or its text, the custom categories button's text lends it.
                var refText = __instance.GO_SimpleTiles_BackButton != null ? __instance.GO_SimpleTiles_BackButton.GetComponentInChildren<Text>() : null;
                
                var loadingText = _loadingTextGameO.AddComponent<Text>();
                loadingText.text = "";
                // If no back button or text was found, the custom categories button's text
                // supplies the font. That text is known to be non-null at this point.
                loadingText.font = refText != null ? refText.font : textComponent.font;
                loadingText.fontSize = 60;
                loadingText.alignment = TextAnchor.MiddleLeft;
                loadingText.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 100);

                // OnLoaderProgress removes itself from this event once progress reaches 1.
                LoaderStatus.ProgressUpdatedReplaying += OnLoaderProgress;

                // Settings button
                var settingsButtonGameO = UnityEngine.Object.Instantiate(templateButton, uiContainer.transform);
                // With widths of 380 and 80 and both pivots centred, the button centres would be
                // 230 apart for the edges to touch. At x = -237 this leaves a 7-unit gap to the
                // left of the custom categories button.
                settingsButtonGameO.name = "BTN_OtherLoaderSettings";
                settingsButtonGameO.transform.localScale = Vector3.one;
                settingsButtonGameO.transform.localPosition = new Vector3(-237, 0, 0);
                var settingsButtonRectTransform = settingsButtonGameO.GetComponent<RectTransform>();
                if (settingsButtonRectTransform != null)
                {
                    settingsButtonRectTransform.sizeDelta = SettingsButtonDimensions;
                }
                var settingsButtonBoxCollider = settingsButtonGameO.GetComponent<BoxCollider>();
                if (settingsButtonBoxCollider != null)
                {
                    settingsButtonBoxCollider.size = new Vector3(SettingsButtonDimensions.x, SettingsButtonDimensions.y, settingsButtonBoxCollider.size.z);
                }
                var settingsButtonBackground = settingsButtonGameO.transform.Find("Backing");
                if (settingsButtonBackground == null)
                {
                    OtherLogger.LogWarning("Backing of settings button not found, ignoring...");
                }
                else
                {
                    var backingGameO = settingsButtonBackground.gameObject;
                    backingGameO.transform.localScale = Vector3.one;
                    backingGameO.transform.localPosition = Vector3.zero;
                    var backingRectTransform = backingGameO.GetComponent<RectTransform>();
                    if (backingRectTransform != null)
                    {
                        backingRectTransform.sizeDelta = SettingsButtonDimensions;
                    }
                }
                
                // remove the label text
                var settingsButtonTextComponent = settingsButtonGameO.GetComponentInChildren<Text>();
                // The cloned label is removed so that only the icon shows on the square button.
                if (settingsButtonTextComponent != null)
                {
                    UnityEngine.Object.Destroy(settingsButtonTextComponent);
                }
                
                // add icon
                var icon = new GameObject("Icon");
                icon.transform.SetParent(settingsButtonGameO.transform);
                // The icon's RectTransform is 80x80, so at scale 0.65 it shows as 52x52 units,
                // drawn at 60% opacity.
                icon.transform.localScale = Vector3.one * 0.65f;
                icon.transform.localPosition = Vector3.zero;
                icon.transform.localRotation = Quaternion.identity;
                
                var iconComponent = icon.AddComponent<Image>();
                iconComponent.sprite = PluginAssets.SettingsIcon;
                iconComponent.color = new Color(1, 1, 1, 0.6f);

                icon.GetComponent<RectTransform>().sizeDelta = SettingsButtonDimensions;
                
                // The top bar's own background image is copied into a new Backing2 child.
                // SetAsFirstSibling makes it draw behind the button's other children, since UI
                // siblings draw in order.
                var templateButtonBackingImageComponent = root.GetComponent<Image>();
                if (templateButtonBackingImageComponent != null)
                {
                    var cloneImageBacking = new GameObject("Backing2");
                    cloneImageBacking.transform.SetParent(settingsButtonGameO.transform);
                    cloneImageBacking.transform.localScale = Vector3.one;
                    cloneImageBacking.transform.localPosition = Vector3.zero;
                    cloneImageBacking.transform.localRotation = Quaternion.identity;
                    
                    var cloneImageComponent = cloneImageBacking.AddComponent<Image>();
                    cloneImageComponent.sprite = templateButtonBackingImageComponent.sprite;
                    cloneImageComponent.type = templateButtonBackingImageComponent.type;

                    cloneImageBacking.GetComponent<RectTransform>().sizeDelta = SettingsButtonDimensions;
                    cloneImageBacking.transform.SetAsFirstSibling();
                }
                
                var settingsButton = settingsButtonGameO.GetComponent<Button>();
                // Failures from here on destroy only the settings button. The custom categories
                // button, the controller and the loading label stay in place.
                if (settingsButton == null)
                {
                    OtherLogger.LogError("SettingsButton button component not found");
                    UnityEngine.Object.Destroy(settingsButtonGameO);
                    return;
                }

                // FVRPointableButton is needed when the click happens, to find out which hand is
                // pointing at the button.
                var settingsButtonPointableButton = settingsButtonGameO.GetComponent<FVRPointableButton>();
                if (settingsButtonPointableButton == null)
                {
                    OtherLogger.LogError("SettingsButton FVRPointableButton component not found");
                    UnityEngine.Object.Destroy(settingsButtonGameO);
                    return;
                }

                settingsButton.onClick = new Button.ButtonClickedEvent();
                settingsButton.onClick.AddListener(() =>
                {
                    // Uses the first pointing hand. A null or empty list results in an error log
                    // and no panel.
                    var pointingHands = settingsButtonPointableButton.PointingHands;
                    var pointingHand = pointingHands?.FirstOrDefault();
                    if (pointingHand == null)
                    {
                        OtherLogger.LogError("Pointing hand is null, can't spawn settings panel!");
                        return;
                    }
                    
                    SM.PlayGlobalUISound(SM.GlobalUISound.Close, settingsButtonGameO.transform.position);
                    
                    SpawnablePanelManager.SpawnPanel(pointingHand);
                });
                settingsButtonGameO.SetActive(true);
            });
        }

        /// <summary>
        /// Converts the progress fraction into a whole percentage for the label. For example, 0.456
        /// gives Math.Round(45.6) = 46. Math.Round uses banker's rounding, so an exact x.5 rounds
        /// to the even neighbour.
        /// </summary>
        private static void OnLoaderProgress(float progress)
        {
            if (_loadingTextGameO == null)
            {
                return;
            }
            
            var textComponent = _loadingTextGameO.GetComponent<Text>();
            if (textComponent == null)
            {
                return;
            }
            
            int progressPercentage = (int)Math.Round(progress * 100);
            textComponent.text = PluginAssets.ModsLoadingProgressLabel(progressPercentage);
            
            // The label text is updated before this check, so the last value is written even on
            // the call that then hides the label.
            if (progress < 1)
            {
                // still loading
                return;
            }
            
            // Unsubscribes and hides the label once progress is at 1 or above. Lower values leave
            // both the label and the subscription in place.
            LoaderStatus.ProgressUpdatedReplaying -= OnLoaderProgress;
            
            _loadingTextGameO.SetActive(false);
        }

        /// <summary>
        /// The controller is looked up again on each click rather than captured once. Exceptions
        /// from EnableCustomCategoryMode are logged and not rethrown.
        /// </summary>
        private static void OnCustomCategoriesButtonClicked(ItemSpawnerV2 itemSpawner)
        {
            var customCategoriesPatchController = itemSpawner.GetComponent<CustomCategoriesController>();
            if (customCategoriesPatchController == null)
            {
                return;
            }

            OtherLogger.Log("Custom Categories button clicked", LogTag.ItemSpawnerPatches);
            try
            {
                customCategoriesPatchController.EnableCustomCategoryMode();
            }
            catch (Exception e)
            {
                OtherLogger.LogError($"OnCustomCategoriesButtonClicked exception: {e}");
            }
        }
    }
}
