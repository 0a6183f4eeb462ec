/*
 * Reports how much texture and audio memory Unity has loaded. Texture sizes come from
 * F2UTextureUtils.GetTextureMegabytes and are summed over two searches: first
 * Resources.FindObjectsOfTypeAll, leaving out textures whose names are in UNITY_TEXTURES_NAMES,
 * then GameObject.FindObjectsOfType. ListLoadedTextures and GetAllTexturesMegabytes apply the same
 * filter and skip rule, so a change to one must be made to the other to keep the logged total
 * equal to the returned one. ListLoadedTextures and ListLoadedAudio build a text report, log it at
 * Warning level through F2ULogManager and return it.
 */
using UnityEngine;
using System.Collections.Generic;

public class F2UMemoryProfileUtils
{
	/// <summary>
	/// Exact, case-sensitive names filtered out of the first pass; the list is built once by the
	/// static constructor, and each Contains call scans it linearly.
	/// </summary>
	private static readonly List<string> UNITY_TEXTURES_NAMES;

    static F2UMemoryProfileUtils()
	{
		List<string> unityTexturesNames = new List<string>();
		// The empty name keeps unnamed textures out of the first pass.
		unityTexturesNames.Add (string.Empty);
		unityTexturesNames.Add ("Font Texture");
		unityTexturesNames.Add ("box");
		unityTexturesNames.Add ("button active");
		unityTexturesNames.Add ("button hover");
		unityTexturesNames.Add ("button on hover");
		unityTexturesNames.Add ("button on");
		unityTexturesNames.Add ("button");
		unityTexturesNames.Add ("horizontal scrollbar thumb");
		unityTexturesNames.Add ("horizontal scrollbar");
		unityTexturesNames.Add ("horizontalslider");
		unityTexturesNames.Add ("slider thumb active");
		unityTexturesNames.Add ("slider thumb");
		unityTexturesNames.Add ("slider thumb hover");
		unityTexturesNames.Add ("toggle active");
		unityTexturesNames.Add ("toggle hover");
		unityTexturesNames.Add ("toggle on hover");
		unityTexturesNames.Add ("toggle on");
		unityTexturesNames.Add ("toggle on active");
		unityTexturesNames.Add ("toggle");
		unityTexturesNames.Add ("vertical scrollbar thumb");
		unityTexturesNames.Add ("vertical scrollbar");
		unityTexturesNames.Add ("verticalslider");
		unityTexturesNames.Add ("window on");
		unityTexturesNames.Add ("window");
		unityTexturesNames.Add ("textfield");
		unityTexturesNames.Add ("textfield on");
		unityTexturesNames.Add ("textfield hover");
		unityTexturesNames.Add ("UnityWatermark-dev");
		UNITY_TEXTURES_NAMES = unityTexturesNames;
	}
	
	public static void CheckTargetTexturesMemory(float targetMegabytes)
	{
	}

	public static string ListLoadedTextures()
	{
		// FindObjectsOfTypeAll also returns loaded assets and hidden objects, not only those
		// referenced by the scene.
		Object[] objects = Resources.FindObjectsOfTypeAll(typeof(Texture));
		string result = "LISTING LOADED TEXTURES: \n\n";
        float usedMegabytes = 0;
        for (int i = 0; i < objects.Length; i++)
        {
            Texture texture = objects[i] as Texture;

            if (!UNITY_TEXTURES_NAMES.Contains(texture.name))
            {
	            float textureMegabytes = F2UTextureUtils.GetTextureMegabytes(texture);
	            usedMegabytes += textureMegabytes;
	            // Each entry reads like: Resource Texture = 'name' width = 256 height = 256
	            // megabytes = 0.25 for a four-byte format without mipmaps.
	            result += "Resource Texture = '" + texture.name + "' width = " + texture.width + " height = " + texture.height + " megabytes = " + textureMegabytes + "\n";
            }
        }

		// This second pass is added to the total without the name filter, skipping the textures
		// the first pass already counted.
		Object[] sceneTextures = GameObject.FindObjectsOfType(typeof(Texture));
		for (int i = 0; i < sceneTextures.Length; i++)
		{
			Texture texture = sceneTextures[i] as Texture;
			// A texture is skipped only when it passed the name filter and was also found by the
			// first search. For example, a texture named "button" found by both searches was left
			// out of the first pass but is counted here, while an unfiltered texture found by both
			// is counted once.
			if (!UNITY_TEXTURES_NAMES.Contains(texture.name) && System.Array.IndexOf(objects, texture) >= 0)
			{
				continue;
			}
			float textureMegabytes = F2UTextureUtils.GetTextureMegabytes(texture);
			usedMegabytes += textureMegabytes;
			result += "Game Object Texture = '" + texture.name + "' width = " + texture.width + " height = " + texture.height + " megabytes = " + textureMegabytes + "\n";
		}
        
		result += "\nTotal texture megabytes = " + usedMegabytes + "\n\n";
        F2ULogManager.F2ULog(result, F2ULogManager.Type.Warning);
		return result;
	}

	/// <summary>
	/// Uses the same two passes and skip rule as ListLoadedTextures but returns only the total,
	/// without building or logging a string.
	/// </summary>
	public static float GetAllTexturesMegabytes()
	{
		Object[] objects = Resources.FindObjectsOfTypeAll(typeof(Texture));
		
		float usedMegabytes = 0;
		for (int i = 0; i < objects.Length; i++)
		{
			Texture texture = objects[i] as Texture;
			
			if (!UNITY_TEXTURES_NAMES.Contains(texture.name))
			{
				float textureMegabytes = F2UTextureUtils.GetTextureMegabytes (texture);
				usedMegabytes += textureMegabytes;
			}
		}

		Object[] sceneTextures = GameObject.FindObjectsOfType(typeof(Texture));
		for (int i = 0; i < sceneTextures.Length; i++)
		{
			Texture texture = sceneTextures[i] as Texture;
			if (!UNITY_TEXTURES_NAMES.Contains(texture.name) && System.Array.IndexOf(objects, texture) >= 0)
			{
				continue;
			}
			float textureMegabytes = F2UTextureUtils.GetTextureMegabytes (texture);
			usedMegabytes += textureMegabytes;
		}
		return usedMegabytes;
	}

	public static string ListLoadedAudio()
    {
        // Audio has no name filter and no duplicate skip, so a clip returned by both searches is
        // listed twice.
        Object[] objects = Resources.FindObjectsOfTypeAll(typeof(AudioClip));

        string result = "LISTING LOADED AUDIOS: \n\n";
        
        for (int i = 0; i < objects.Length; i++)
        {
            AudioClip audio = objects[i] as AudioClip;
            result += "Resource Audio = '" + audio.name + "' length = " + audio.length + " samples = " + audio.samples + "\n";
        }

		Object[] sceneAudioClips = GameObject.FindObjectsOfType(typeof(AudioClip));
		for (int i = 0; i < sceneAudioClips.Length; i++)
		{
			AudioClip audio = sceneAudioClips[i] as AudioClip;
			result += "GameObject Audio = '" + audio.name + "' length = " + audio.length + " samples = " + audio.samples + "\n";
		}
        
        result += "\n\n";

        F2ULogManager.F2ULog(result, F2ULogManager.Type.Warning);
        return result;
	}
}
