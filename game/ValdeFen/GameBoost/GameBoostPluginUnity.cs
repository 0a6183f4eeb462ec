/*
 * Connects a native GameBoost library to Unity and adds an in-game message overlay. The lazily
 * built GameBoostPlugin singleton finds or creates a persistent GameObject carrying
 * GameBoostMonoBehaviour, whose Update pumps the plugin's CallbackHandler every frame; it also
 * sends the base class's logging to Unity's console. BeginSession gathers platform data, passes it
 * to native calls, then pumps callbacks once and hands the result code on. InGameMessageHelper
 * moves from not in use to loading textures to loaded: an event asks the plugin for message
 * images, it loads one file at a time, fades in, picks the image that best fits the screen,
 * forwards clicks, and on fade-out frees its textures and tells the plugin the message closed.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ValdeFen.GameBoost
{
	/// <summary>
	/// Lives on the persistent object created by GameBoostPlugin, so callbacks queued by the native
	/// side reach C# handlers on Unity's main thread once per frame.
	/// </summary>
	internal class GameBoostMonoBehaviour : MonoBehaviour
	{
		public void Update ()
		{
			// Handle callbacks to C# Inbox.
			GameBoostPlugin.Instance.CallbackHandler.Update();
		}
	}

	// Augument Logger class.
	public class LoggerUnity : Logger
	{
		/// <summary>
		/// Context object passed to every Debug call; GameBoostPlugin supplies its callback
		/// component, so console entries point at that object.
		/// </summary>
		private UnityEngine.Object _obj;

		public LoggerUnity(UnityEngine.Object obj)
		{
			this._obj = obj;
		}

		public void Log (string Message)
		{
			Debug.Log(Message, _obj);
		}

		public void LogWarning (string Message)
		{
			Debug.LogWarning("Warning: " + Message, _obj);
		}

		public void LogError (string Message)
		{
			Debug.LogError("Error: " + Message, _obj);
		}
	}
	
	/// <summary>
	/// Class wrapping the GameBoostPlugin native library to allow access from C# in Unity.
	/// </summary>
	public class GameBoostPlugin : GameBoostPluginCSharp
	{
		/// <summary>
		/// Guards the check and creation in Instance so concurrent first accesses still build only
		/// one plugin.
		/// </summary>
		static readonly object padlock = new object();
		
		// Single instance is created on first access.
		static GameBoostPlugin _singleton = null;

		/// <summary>
		/// Private; reached only through Instance. Looking the object up by name first means a
		/// second construction reuses the existing object and component instead of adding
		/// duplicates.
		/// </summary>
		GameBoostPlugin()
		{
			// Find or create an instance of GameBoostMonoBehavior behavior to handle callbacks to C# Inbox.
			GameObject go = GameObject.Find("GameBoostMonoBehaviour");
			if (go == null)
			{
				go = new GameObject("GameBoostMonoBehaviour");
				// Keeps the callback pump alive across scene loads; without it, callbacks would
				// stop after the first scene change.
				GameObject.DontDestroyOnLoad(go);
			}
			Component component = go.GetComponent(typeof(GameBoostMonoBehaviour));
			if (component == null)
			{
				component = go.AddComponent<GameBoostMonoBehaviour>();
			}
			
			// Provide Unity-based logging for GameBoostPluginCSharp as a demo
			logger = new LoggerUnity(component);
		}
		
		public static GameBoostPlugin Instance
		{
			get
			{
				lock (padlock)
				{
					if (_singleton == null)
					{
						// Runs once, before construction, with a flag that is true only on the
						// IPhonePlayer or XBOX360 platforms.
						NativeMethodsHelper.Init(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.XBOX360);
						_singleton = new GameBoostPlugin();
					}
					return _singleton;
				}
			}
		}
		
		public override void BeginSession(string directory, string wtAppID, string SKU, int InitFlags, string overrideLanguage, string overrideCountry, int overrideTimeZoneMs)
		{
			if (!PlatformSupported)
			{
				return;
			}
			
			// Becomes 1 only in the OSX and Windows editors; players pass 0.
			int online = 0;
			if (Application.platform == RuntimePlatform.OSXEditor ||
				Application.platform == RuntimePlatform.WindowsEditor)
			{
				online = 1;
			}
			NativeMethodsHelper.Instance.GameBoost_Unity_Init(online);
			
			if (Application.platform != RuntimePlatform.Android && // Disable platform initialization on Android.
				Application.platform != RuntimePlatform.IPhonePlayer)		// Disable platform initialization on iPhone due to System.Diagnostics.FileVersionInfo not being AOT-friendly.
			{
				string OSVersion = System.Environment.OSVersion.Version.ToString();
				string deviceId = ""; // Not available in Unity.
				long deviceData = 0; // Not available in Unity.
				int screenWidth = 0;
				int screenHeight = 0;
				// Takes the widest width and the tallest height separately, so the pair may come
				// from two different resolutions; with no resolutions listed both stay 0.
				foreach (Resolution resolution in Screen.resolutions)
				{
					if (screenWidth < resolution.width)
					{
						screenWidth = resolution.width;
					}
					if (screenHeight < resolution.height)
					{
						screenHeight = resolution.height;
					}
				}
				Assembly assembly = Assembly.GetExecutingAssembly();
				// Reads the file version of the running assembly from disk; this is why the iPhone
				// branch is skipped above.
				FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
				string assemblyFileVersion = fileVersionInfo.FileVersion;
				NativeMethodsHelper.Instance.GameBoost_Unity_SetPlatformData(OSVersion, OSVersion.Length, deviceId, deviceId.Length, deviceData, screenWidth, screenHeight, assemblyFileVersion, assemblyFileVersion.Length);
				
				// Falls back to "US" when the current region is null or has an empty name, so the
				// language below always has a country part, e.g. "en" plus "US" gives "en-US".
				string country = "";
				if (RegionInfo.CurrentRegion != null)
				{
					country = RegionInfo.CurrentRegion.Name;
				}
				if (country == "")
				{
					country = "US";
				}
				string language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName + "-" + country;
				// UTC offset now, in whole milliseconds; for example an offset of +2 hours gives
				// 7200000.
				int timeZoneMs = (int)TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now).TotalMilliseconds;
				
				NativeMethodsHelper.Instance.GameBoost_SetPlatformLanguage(language, language.Length);
				NativeMethodsHelper.Instance.GameBoost_SetPlatformCountry(country, country.Length);
				NativeMethodsHelper.Instance.GameBoost_SetPlatformTimeZoneMs(timeZoneMs);
			}
			
			// Each string goes with its length in characters; a null directory, app ID, SKU or
			// override string would throw here on .Length.
			int resultCode = NativeMethodsHelper.Instance.GameBoost_Unity_BeginSession(directory, directory.Length, wtAppID, wtAppID.Length, SKU, SKU.Length, InitFlags, overrideLanguage, overrideLanguage.Length, overrideCountry, overrideCountry.Length, overrideTimeZoneMs);
			// FileAccessError is reported here as a failure to write to directory. The code is
			// still passed to HandleResultCode below.
			if (resultCode == (int)ResultCode.FileAccessError)
			{
				logger.LogError("Could not write to path " + directory);
				logger.LogError("Please check the directory you are providing to GameBoostPlugin.Instance.BeginSession.");
				logger.LogError("It is recommended to use Application.persistentDataPath.");

				if(Application.platform == RuntimePlatform.Android)
				{
					logger.LogError("But please note, this location may not be writable if you have");
					logger.LogError("\"Development Build\" checked under Unity's Build Settings for");
					logger.LogError("Android. Also, in Unity's Player Settings for Android, under");
					logger.LogError("Other Settings, make sure you do not have Write Access set to");
					logger.LogError("External (SDCard). Finally, WRITE_EXTERNAL_STORAGE in your manifest");
					logger.LogError("will cause Unity to use the SD card, but this will fail if there is");
					logger.LogError("no SD card in the device.");
				}
			}
			// Call C# callback to push all these events at ones.
			CallbackHandler.Update();
			// Pumping callbacks first lets handlers see events queued during session start before
			// the result code is handled.
			HandleResultCode(resultCode);
		}
	}

	/// <summary>
	/// Filter implementation for IGM, in Unity.
	/// </summary>
	public class InGameMessageHelper : MonoBehaviour
	{
		/// <summary>
		/// The three public events only add to or remove from the private delegates declared at the
		/// end of the class.
		/// </summary>
		public event System.Action MessageDisplayed
		{
			add { MessageDisplayedDelegate += value; }
			remove { MessageDisplayedDelegate -= value; }
		}
		public event System.Action MessageClosed
		{
			add { MessageClosedDelegate += value; }
			remove { MessageClosedDelegate -= value; }
		}
		public event System.Action<string, string> ActionSelected
		{
			add { ActionSelectedDelegate += value; }
			remove { ActionSelectedDelegate -= value; }
		}

		/// <summary>
		/// Seconds for a full fade; zero or negative makes the fade instant in updateMessageFade.
		/// </summary>
		public float messageFadeInTimeSeconds = 1;
		public float messageFadeOutTimeSeconds = 1;

		/// <summary>
		/// True while textures are loading as well as while a message is shown or fading out.
		/// </summary>
		public bool IsShowingMessage()
		{
			return state != EState.KStateNotInUse;
		}

		/// <summary>
		/// A closing request from the plugin only starts the fade-out; the actual close happens
		/// once the fade reaches zero.
		/// </summary>
		void OnEnable()
		{
			GameBoostPlugin.Instance.CallbackHandler.InGameMessagingMessageClosingEvent += CloseMessage;
		}

		void OnDisable()
		{
			GameBoostPlugin.Instance.CallbackHandler.InGameMessagingMessageClosingEvent -= CloseMessage;
		}
		
		/// <summary>
		/// Unpacks ARGB bytes; e.g. 0x80FF0000 gives a=128, r=255, g=b=0, i.e. red at about 0.5
		/// alpha. The mask after each shift keeps the sign bit from spreading. Fully transparent
		/// colours return null so no backdrop is drawn.
		/// </summary>
		private static Texture2D createBackdropTexture(int backdropColorARGB)
		{
			int a = (backdropColorARGB >> 24) & 0xFF;
			if (a == 0)
			{
				return null;
			}
			int r = (backdropColorARGB >> 16) & 0xFF;
			int g = (backdropColorARGB >> 8) & 0xFF;
			int b = backdropColorARGB & 0xFF;
			const float f = 1.0f / 255.0f;
			Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			Color backgroundColor = new Color(r*f, g*f, b*f, a*f);
			texture.SetPixel(0, 0, backgroundColor);
			texture.SetPixel(1, 0, backgroundColor);
			texture.SetPixel(0, 1, backgroundColor);
			texture.SetPixel(1, 1, backgroundColor);
			texture.Apply(false, true);
			return texture;
		}

		/// <summary>
		/// Ignored while another message is loading or showing; a null array means there is no
		/// message for this event.
		/// </summary>
		public void NotifyEventOccurred(string _event)
		{
			if (state != EState.KStateNotInUse)
			{
				return;
			}

			GameBoostPluginCSharp.InGameMessagingMessageImage[] proposedMessageImages
				= GameBoostPlugin.Instance.InGameMessaging_GetMessageForEvent(_event);
			if (proposedMessageImages == null)
			{
				return;
			}
			if (proposedMessageImages.Length == 0)
			{
				Debug.LogError("Expected non-empty array of images");
				// Closing here still tells the plugin the message closed, even though nothing was
				// shown.
				InternalClose();
				return;
			}
			messageImages = proposedMessageImages;
			// The backdrop colour comes only from the first image; the rest share it.
			messageBackdropTexture = createBackdropTexture(messageImages[0].backdropColorARGB);

			BeginFadingIn();
		}

		/// <summary>
		/// Resets the fade and the load cursor for a new message. MessageDisplayed fires here, as
		/// loading begins, before any image is visible.
		/// </summary>
		private void BeginFadingIn()
		{
			messageFadePortion = 0.0f;
			messageFadingOut = false;

			// Allocate space for texture.
			messageTextures = new Texture2D[messageImages.Length];
			textureToLoad = 0;
			state = EState.KStateLoadingTextures;

			if (MessageDisplayedDelegate != null)
			{
				MessageDisplayedDelegate();
			}
		}

		private void BeginFadingOut()
		{
			messageFadingOut = true;
		}
		
		public void CloseMessage()
		{
			BeginFadingOut();
		}

		/// <summary>
		/// Returns everything to the idle state, frees the textures this helper created, then
		/// notifies the plugin and any MessageClosed subscribers, in that order.
		/// </summary>
		private void InternalClose()
		{
			messageImageIndex = -1;
			if (messageTextures != null)
			{
				foreach (Texture2D texture in messageTextures)
				{
					Destroy(texture);
				}
			}
			messageTextures = null;
			Destroy(messageBackdropTexture);
			messageBackdropTexture = null;
			messageImages = null;

			state = EState.KStateNotInUse;

			GameBoostPlugin.Instance.InGameMessaging_NotifyMessageClosed();
			if (MessageClosedDelegate != null)
			{
				MessageClosedDelegate();
			}
		}

		/// <summary>
		/// Load progress runs before the fade, and the fade before input, so a message becomes
		/// clickable only in the frame its last texture arrives.
		/// </summary>
		void Update()
		{
			checkLoadingTextures();
			updateMessageFade();
			checkInput();
		}
		
		/// <summary>
		/// Loads at most one image file at a time through a WWW request that is polled each frame
		/// until done.
		/// </summary>
		private void checkLoadingTextures()
		{
			if (state != EState.KStateLoadingTextures)
			{
				return;
			}

			if (www == null)
			{
				string url = "file://" + messageImages[textureToLoad].filename.Replace("\\", "/");
				if (Application.platform == RuntimePlatform.WindowsPlayer)
				{
					// Fix malformed URL for Unity
					if (url.Length > 8 && url[8] == ':')
					{
						url = url.Insert(7, "/"); // insert a / at 7
					}
				}
				www = new WWW(url);
			}

			if (www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("UnityEngine.WWW reported error: " + www.error);
					Debug.LogError("Could not load In-Game Messaging image file from disk using UnityEngine.WWW. Possible cause:");
					Debug.LogError("\"The security sandbox present in web-player builds prevents you from accessing content not hosted");
					Debug.LogError("the server where the webplayer is hosted.\" - http://docs.unity3d.com/Documentation/ScriptReference/WWW.html");

					// A single failed image abandons the whole message; the failed request is dropped
					// so the next message loads afresh.
					www = null;
					InternalClose();
					return;
				}

				// Stored in load order, so texture index matches image index for drawing and
				// clicks.
				messageTextures[textureToLoad] = www.textureNonReadable;
				www = null;
				
				// Moves the cursor on; after the last image the state becomes loaded and fading
				// can start.
				if (++textureToLoad >= messageTextures.Length)
				{
					state = EState.KStateLoaded;
				}
			}
		}
		
		/// <summary>
		/// Moves messageFadePortion between 0 and 1 by deltaTime over the fade time, e.g. 0.016 s
		/// per frame over 1 s adds 0.016 per frame, about 63 frames to full.
		/// </summary>
		private void updateMessageFade()
		{
			if (state != EState.KStateLoaded)
			{
				return;
			}
			
			if (messageFadingOut)
			{
				if (messageFadePortion > 0.0f)
				{
					if (messageFadeOutTimeSeconds <= 0.0f)
					{
						messageFadePortion = 0.0f;
					}
					else
					{
						messageFadePortion -= Time.deltaTime / messageFadeOutTimeSeconds;
						if (messageFadePortion < 0.0f)
						{
							messageFadePortion = 0.0f;
						}
					}
				}
				// An exact comparison works because the value is clamped to 0 above.
				if (messageFadePortion == 0.0f)
				{
					InternalClose();
				}
			}
			else if (messageFadePortion < 1.0f)
			{
				if (messageFadeInTimeSeconds <= 0.0f)
				{
					messageFadePortion = 1.0f;
				}
				else
				{
					messageFadePortion += Time.deltaTime / messageFadeInTimeSeconds;
					if (messageFadePortion > 1.0f)
					{
						messageFadePortion = 1.0f;
					}
				}
			}
		}
		
		/// <summary>
		/// Coordinates are in the chosen image's own pixels; ActionSelected fires only when the
		/// plugin returns Success.
		/// </summary>
		private void internalClick(int imageIndex, int x, int y)
		{
			GameBoostPluginCSharp.InGameMessagingClickResult result = GameBoostPlugin.Instance.InGameMessaging_NotifyImageClicked(imageIndex, x, y);
			if (result.resultCode == (int)GameBoostPluginCSharp.ResultCode.Success && ActionSelectedDelegate != null)
			{
				ActionSelectedDelegate(result.action, result.data);
			}
		}

		/// <summary>
		/// Input is ignored until OnGUI has chosen an image, and during fade-out.
		/// </summary>
		private void checkInput()
		{
			if (state != EState.KStateLoaded || messageFadingOut)
			{
				// No selectability go za mountains.
				return;
			}
			if (messageImageIndex >= 0)
			{
				for (int i = 0; i < Input.touchCount; i ++)
				{
					// A touch clicks once, as it is lifted, as the mouse does on button up.
					if (Input.touches[i].phase != TouchPhase.Ended)
					{
						continue;
					}
					// Converts a bottom-left screen point to top-left image pixels: with a height
					// of 600, y=99, rect.y=100 and scale 0.5, (600-1-99-100)/0.5 = 800.
					internalClick(messageImageIndex,
							  (int) ((Input.touches[i].position.x - messageRect.x) / messageScale),
							  (int) ((Screen.height - 1 - Input.touches[i].position.y - messageRect.y) / messageScale));
				}
				if (Input.GetMouseButtonUp(0)) // LMB
				{
					internalClick(messageImageIndex,
							  (int) ((Input.mousePosition.x - messageRect.x) / messageScale),
							  (int) ((Screen.height - 1 - Input.mousePosition.y - messageRect.y) / messageScale)); // Unity has reversed Y axis with origin at bottom.
				}
			}
		}
		
		/// <summary>
		/// Chooses the image again each GUI pass, so the choice follows changes in screen size.
		/// </summary>
		void OnGUI()
		{
			if (state != EState.KStateLoaded)
			{
				return;
			}
			chooseImageAndScale();
			
			// The fade acts as the GUI alpha for both backdrop and image.
			GUI.color = new Color(1.0f, 1.0f, 1.0f, messageFadePortion);
			GUI.depth = -1000; // lower numbers front (outer?)
			drawBackdrop();
			GUI.depth = -1100; // lower numbers front (outer?)
			drawImage();
		}
		
		/// <summary>
		/// Prefers the largest image that fits unscaled; failing that, the one that keeps the most
		/// pixels when shrunk to fit. E.g. on 800x600, 1024x768 and 2048x1536 both shrink to
		/// 800x600, and the first wins because only a strictly larger count replaces it.
		/// </summary>
		private void chooseImageAndScale()
		{
			int bestImage = -1;
			int bestImagePixels = 0;
			float bestScale = 1.0f;
			
			// Try to find an image that fits without downscaling.
			for (int i = 0; i < messageImages.Length; i++)
			{
				if (messageImages[i].width <= Screen.width && messageImages[i].height <= Screen.height)
				{
					int pixelCount = messageImages[i].width * messageImages[i].height;
					if (bestImagePixels < pixelCount)
					{
						bestImage = i;
						bestImagePixels = pixelCount;
					}
				}
			}
			
			if (bestImage == -1)
			{
				// Nothing without downscaling, so find an image that will fit with minimal downscaling.
				for (int i = 0; i < messageImages.Length; i++)
				{
					// The smaller ratio keeps both sides within the screen; e.g. 1024x768 on
					// 800x600 gives 0.78125.
					float scale = Math.Min((float) Screen.width / messageImages[i].width, (float) Screen.height / messageImages[i].height);
					int pixelCount = (int) (scale * messageImages[i].width) * (int) (scale * messageImages[i].height);
					if (bestImagePixels < pixelCount)
					{
						bestImage = i;
						bestImagePixels = pixelCount;
						bestScale = scale;
					}
				}
			}
			
			// Stays -1 only if no image has a positive pixel count, which blocks clicks in
			// checkInput.
			messageImageIndex = bestImage;
			messageScale = bestScale;
		}

		private void drawImage()
		{
			// Centres the scaled image: a 640x480 image on 800x600 gets x=80, y=60. The rect is
			// saved for the click mapping in checkInput.
			messageRect.Set((Screen.width - (int) (messageScale * messageImages[messageImageIndex].width)) / 2,
					  (Screen.height - (int) (messageScale * messageImages[messageImageIndex].height)) / 2,
					  (int) (messageScale * messageImages[messageImageIndex].width),
					  (int) (messageScale * messageImages[messageImageIndex].height));
			GUI.DrawTexture(messageRect, messageTextures[messageImageIndex]);
		}
		
		private void drawBackdrop()
		{
			if (messageBackdropTexture != null)
			{
				messageBackdropRect.Set(0, 0, Screen.width, Screen.height);
				GUI.DrawTexture(messageBackdropRect, messageBackdropTexture);
			}
		}
		
		/// <summary>
		/// Starts as an empty action so it is never null; the other two stay null until subscribed,
		/// hence their null checks.
		/// </summary>
		private System.Action MessageDisplayedDelegate = () => {};
		private System.Action MessageClosedDelegate;
		private System.Action<string, string> ActionSelectedDelegate;

		private enum EState
		{
			KStateNotInUse = 0,
			KStateLoadingTextures,
			KStateLoaded,
		}

		private EState state = EState.KStateNotInUse;
		
		private int messageImageIndex = -1;
		private Rect messageRect = new Rect(0, 0, 0, 0);
		private Rect messageBackdropRect = new Rect(0, 0, 0, 0);
		private float messageScale = 1.0f;
		
		private int textureToLoad;
		/// <summary>
		/// Pending image request; null between images and whenever no load is in progress.
		/// </summary>
		private WWW www;
		private GameBoostPluginCSharp.InGameMessagingMessageImage[] messageImages;
		private Texture2D[] messageTextures;
		private Texture2D messageBackdropTexture;
		private float messageFadePortion;
		private bool messageFadingOut;
	}
}
