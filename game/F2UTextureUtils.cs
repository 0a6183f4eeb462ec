/*
 * Texture helpers for Unity: PNG files under Application.persistentDataPath, textures built from
 * bytes, pixel copies, clones, scaling, world-to-pixel mapping and a memory estimate. The
 * relative-path methods resolve their path through GetFilePathForPNG and then call the full-path
 * methods. Saving and loading catch any exception, log it through F2ULogManager and return false
 * or null instead of throwing.
 */
using System.IO;
using UnityEngine;

public sealed class F2UTextureUtils
{
	private const float BYTES_PER_MEGABYTE = 1024f * 1024f;

	public static bool SavePNG(Texture2D texture, string relativePath)
	{
		string fullPath = GetFilePathForPNG (relativePath);
		return SaveTextureAsPNG (texture, fullPath);
	}

	public static Texture2D LoadPNG(string relativePath)
	{
		string fullPath = GetFilePathForPNG (relativePath);
		return LoadPNGAsTexture (fullPath);
	}

	public static bool SaveTextureAsPNG(Texture2D texture, string fullPath)
	{
		try
		{
			// EncodeToPNG needs a readable texture; an unreadable texture or a failed write ends
			// in the catch below.
			File.WriteAllBytes(fullPath, texture.EncodeToPNG());
			F2ULogManager.F2ULog ("texture was successfuly saved at path = " + fullPath, F2ULogManager.Type.Notice);
			return true;
		}
		catch (System.Exception e)
		{
			F2ULogManager.F2ULog("Can not save png, error = " + e, F2ULogManager.Type.Error);
		}
		return false;
	}
	
	public static Texture2D LoadPNGAsTexture(string fullPath)
	{
		try
		{
			byte[] bytes = File.ReadAllBytes(fullPath);
			return TextureFromBytes(bytes, fullPath);
		}
		catch (System.Exception e)
		{
			F2ULogManager.F2ULog("Can not load png, error = " + e, F2ULogManager.Type.Warning);
		}
		return null;
	}

	public static string GetFilePathForPNG(string relativePath)
	{
		// If relativePath is already rooted, Path.Combine returns it unchanged and the persistent
		// data folder is not used.
		return Path.Combine(Application.persistentDataPath, relativePath);
	}
	
	public static void DeletePNG(string relativePath)
	{
		string path = GetFilePathForPNG (relativePath);
		if(File.Exists(path))
		{
			File.Delete(path);        
		}
	}

	public static bool ExistsPNG(string relativePath)
	{
		string path = GetFilePathForPNG (relativePath);
		return File.Exists (path);
	}
	
	public static Texture2D TextureFromBytes(byte[] bytes, string name)
	{
		// The 1x1 size is a placeholder, because LoadImage resizes the texture to the decoded
		// image; the result is ARGB32 without mipmaps.
		Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		texture.name = name;
		texture.LoadImage(bytes);
		return texture;
	}

	public static bool IsErrorImage(Texture2D texture)
	{
		// Both sides must be under 16 pixels: 8x8 counts as an error, 8x32 does not. A texture
		// judged an error is destroyed, assets included, so the caller must drop its reference
		// when this returns true.
		if (texture.width < 16 && texture.height < 16)
		{
			Object.DestroyImmediate (texture, true);
			return true;
		}
		return false;
	}

	public static void CopyRenderTextureToTexture2D(RenderTexture renderTexture, Texture2D texture, Rect origin, Vector2 dest)
	{
		// ReadPixels copies from the active RenderTexture, so that target is set first and cleared
		// afterwards so that none stays active.
		RenderTexture.active = renderTexture;
		texture.ReadPixels(origin, (int) dest.x, (int) dest.y, false);
		texture.Apply (updateMipmaps: false, makeNoLongerReadable: false);
		RenderTexture.active = null;
	}

	public static Texture2D CloneTexture(Texture2D texture)
	{
		Texture2D result = new Texture2D(texture.width, texture.height, texture.format, false);
		result.name = texture.name + "_clone";
		// GetPixels needs a readable source; the clone keeps the source size and format but has no
		// mipmaps.
		result.SetPixels(texture.GetPixels(0), 0);
		result.Apply (false, false);
		return result;
	}

	public static Vector2 WorldPositionToTexturePosition(Vector3 position, Texture texture, Bounds spriteBounds)
	{
		// The left and right edges are center.x minus and plus half of size.x; the y axis uses the
		// y values the same way.
		float x = F2UMathUtils.InverseLinearBezier(position.x, spriteBounds.center.x - spriteBounds.size.x / 2f, spriteBounds.center.x + spriteBounds.size.x / 2f);
		float y = F2UMathUtils.InverseLinearBezier(position.y, spriteBounds.center.y - spriteBounds.size.y / 2f, spriteBounds.center.y + spriteBounds.size.y / 2f);
		float pX = F2UMathUtils.LinearBezier(0, texture.width, x);
		float pY = F2UMathUtils.LinearBezier(0, texture.height, y);
		return new Vector2(pX, pY);
	}

	public static float GetTextureMegabytes(Texture texture)
	{
		Texture2D texture2D = texture as Texture2D;
		
		// Four bytes is the default for a texture that is not a Texture2D or whose format is not
		// listed below; a texture that is not a Texture2D also skips the mipmap factor.
		float bytesPerPixel = 4;
		if (texture2D)
		{
			switch (texture2D.format)
			{
				case TextureFormat.Alpha8: //	 Alpha-only texture format, 8 bit integer.
					bytesPerPixel = 1;
					break;
				case TextureFormat.ARGB32: //	 A 32 bits/pixel texture format.
					bytesPerPixel = 4;
					break;
				case TextureFormat.ARGB4444:
					bytesPerPixel = 2;
					break;
				case TextureFormat.ATC_RGB4:
					bytesPerPixel = 4f / 8f;
					break;
				case TextureFormat.ATC_RGBA8:
					bytesPerPixel = 8f / 8f;
					break;
				case TextureFormat.ATF_RGBA_JPG:
					bytesPerPixel = 1;
					break;
				case TextureFormat.ATF_RGB_DXT1:
					bytesPerPixel = 4f / 8f;
					break;
				case TextureFormat.ATF_RGB_JPG:
					bytesPerPixel = 1;
					break;
				case TextureFormat.BGRA32:
					bytesPerPixel = 4;
					break;
				// Compressed formats use bits per pixel divided by eight: a 512x512 DXT1 texture
				// gives 262144 x 0.5 / 1048576 = 0.125 MB.
				case TextureFormat.DXT1: //	Compressed color texture format.
					bytesPerPixel = 4f / 8f;
					break; 
				case TextureFormat.DXT5: //	Compressed color with alpha channel texture format.
					bytesPerPixel = 8f / 8f;
					break;  
				case TextureFormat.ETC_RGB4: //	ETC (GLES2.0) 4 bits/pixel compressed RGB texture format.
					bytesPerPixel = 4f / 8f;
					break;
				case TextureFormat.PVRTC_RGB2: // PowerVR (iOS) 2 bits/pixel compressed color texture format.
					bytesPerPixel = 2f / 8f;
					break;
				case TextureFormat.PVRTC_RGB4: //	PowerVR (iOS) 4 bits/pixel compressed color texture format.
					bytesPerPixel = 4f / 8f;
					break;
				case TextureFormat.PVRTC_RGBA2: //	PowerVR (iOS) 2 bits/pixel compressed with alpha channel texture format.
					bytesPerPixel = 2f / 8f;
					break;
				case TextureFormat.PVRTC_RGBA4: //	PowerVR (iOS) 4 bits/pixel compressed with alpha channel texture format.
					bytesPerPixel = 4f / 8f;
					break;
				case TextureFormat.RGB24:
					bytesPerPixel = 3;
					break;
				case TextureFormat.RGB565: //	 A 16 bit texture format. Has no alpha channel.
					bytesPerPixel = 2;
					break;
				case TextureFormat.RGBA32: //	 A 32 bits/pixel texture format.
					bytesPerPixel = 4;
					break;
			}
			
			if (texture2D.mipmapCount > 1)
			{
				// A mipmap chain is counted as 1.33 times the base level: a 1024x1024 RGBA32
				// texture is 4 MB without mipmaps and 5.32 MB with them.
				return (texture.width * texture.height * bytesPerPixel * 1.33f) / (BYTES_PER_MEGABYTE);
			}
		}
		return (texture.width * texture.height * bytesPerPixel) / (BYTES_PER_MEGABYTE);
	}
	
	public static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
	{
		Texture2D texture = new Texture2D(targetWidth, targetHeight, TextureFormat.ARGB32, false);
		texture.name = source.name + "_scale";
		// The new texture's GetPixels only provides an array of targetWidth x targetHeight colors
		// to fill.
		Color[] pixels = texture.GetPixels(0);
		// incX reduces to 1 / targetWidth. With targetWidth 4, index 6 gives column 6 % 4 = 2, so
		// u = 0.5, and row floor(6 / 4) = 1. The source is sampled bilinearly at that UV, so it
		// must be readable.
		float incX = (1.0f / (float)source.width) * ((float)source.width / (float)targetWidth);
		float incY = (1.0f / (float)source.height) * ((float)source.height / (float)targetHeight);
		for(int px = 0; px < pixels.Length; px++)
			pixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * Mathf.Floor((float)px / targetWidth));
		texture.SetPixels(pixels, 0);
		texture.Apply();
		return texture;
	}
}
