/*
 * Loads an image file into a Texture2D, returning null after logging if the file is missing or
 * can't be decoded, and can wrap that texture in a full-size Sprite.
 */
using System.IO;
using OtherLoader.Logging;
using UnityEngine;

namespace OtherLoader.Common.Unity;

internal static class SpriteMaker
{
	public static Texture2D? CreateTexture2DFromImage(string fullFilePath)
	{
		if (!File.Exists(fullFilePath))
		{
			OtherLogger.LogError("Could not find image: " + fullFilePath);
			return null;
		}

		byte[] fileBytes = File.ReadAllBytes(fullFilePath);
		// LoadImage replaces this texture's size with the decoded image's.
		var texture = new Texture2D(2, 2);

		if (!texture.LoadImage(fileBytes))
		{
			OtherLogger.LogError("Failed to load image: " + fullFilePath);
			return null;
		}

		return texture;
	}

	public static Sprite? CreateSpriteFromImage(string fullFilePath)
	{
		Texture2D? texture = CreateTexture2DFromImage(fullFilePath);
		// Pivot (0, 0) is the bottom-left corner, and 100 pixels map to one world unit.
		return texture == null
			? null
			: Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0, 0), 100);
	}
}
