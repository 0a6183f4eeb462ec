// Stand-in for Unity's UnityEngine API: Screen (size and orientation set by the host) and an orthographic or perspective Camera.
using System;

namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	public struct Resolution
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	/// <summary>
	/// The device screen. The host sets its size with SetResolution and turns the device with
	/// SetDeviceOrientation; the screen follows the device when the game asked for AutoRotation
	/// and allows that orientation, swapping width and height between portrait and landscape.
	/// Reading orientation gives the concrete orientation in use.
	/// </summary>
	public static class Screen
	{
		static int s_Width = 720, s_Height = 1280;
		static ScreenOrientation s_Current = ScreenOrientation.Portrait;
		static ScreenOrientation s_Device = ScreenOrientation.Portrait;
		static ScreenOrientation s_Requested = ScreenOrientation.AutoRotation;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }

		public static Resolution[] resolutions
		{
			get { return new Resolution[] { new Resolution { width = s_Width, height = s_Height } }; }
		}

		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;

		public static ScreenOrientation orientation
		{
			get { return s_Current; }
			set
			{
				s_Requested = value;
				if (value == ScreenOrientation.AutoRotation) { if (Allowed(s_Device)) Apply(s_Device); }
				else Apply(value);
			}
		}

		/// <summary>For the host: the screen size in pixels as currently shown; the orientation follows its shape.</summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
			if (IsLandscape(s_Current) != (width > height))
				s_Current = s_Device = width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
		}

		/// <summary>For the host: turns the device; the screen rotates if the game lets it.</summary>
		public static void SetDeviceOrientation(ScreenOrientation deviceOrientation)
		{
			s_Device = deviceOrientation;
			if (s_Requested == ScreenOrientation.AutoRotation && Allowed(deviceOrientation)) Apply(deviceOrientation);
		}

		static bool Allowed(ScreenOrientation o)
		{
			switch (o)
			{
				case ScreenOrientation.Portrait: return autorotateToPortrait;
				case ScreenOrientation.PortraitUpsideDown: return autorotateToPortraitUpsideDown;
				case ScreenOrientation.LandscapeLeft: return autorotateToLandscapeLeft;
				case ScreenOrientation.LandscapeRight: return autorotateToLandscapeRight;
				default: return false;
			}
		}

		static bool IsLandscape(ScreenOrientation o) { return o == ScreenOrientation.LandscapeLeft || o == ScreenOrientation.LandscapeRight; }

		// As on a device, the orientation reads back at once and the screen takes its new size at the end of the frame.
		static void Apply(ScreenOrientation o)
		{
			s_Current = o;
		}

		internal static void EndFrame()
		{
			if (IsLandscape(s_Current) != s_Width > s_Height)
			{
				int w = s_Width;
				s_Width = s_Height;
				s_Height = w;
			}
		}

		internal static void Reset()
		{
			s_Width = 720;
			s_Height = 1280;
			s_Current = s_Device = ScreenOrientation.Portrait;
			s_Requested = ScreenOrientation.AutoRotation;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
		}
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2
	}

	/// <summary>
	/// A camera looking along its +z axis over the whole screen. Nothing is drawn; it maps between
	/// world, viewport (0..1) and screen (pixels, origin bottom left) coordinates.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		/// <summary>The first enabled camera whose GameObject is active and tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in Engine.FindObjects(typeof(Camera), false))
					if (((Camera)o).gameObject.tag == "MainCamera") return (Camera)o;
				return null;
			}
		}

		/// <summary>Unity 4's name for orthographic.</summary>
		public bool isOrthoGraphic { get; set; }

		public float orthographicSize { get; set; } = 5f;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

		// A perspective camera sees 60 degrees vertically.
		const float FieldOfView = 60f;

		public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

		// Half the visible height at a distance in front of the camera.
		float HalfHeight(float depth)
		{
			return isOrthoGraphic ? orthographicSize : Math.Abs(depth) * (float)Math.Tan(FieldOfView * Mathf.Deg2Rad / 2f);
		}

		public Vector3 ViewportToWorldPoint(Vector3 viewport)
		{
			float h = HalfHeight(viewport.z);
			Vector3 local = new Vector3((viewport.x * 2f - 1f) * h * aspect, (viewport.y * 2f - 1f) * h, viewport.z);
			return transform.position + transform.rotation.Rotate(local);
		}

		internal Vector3 WorldToViewportPoint(Vector3 world)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation).Rotate(world - transform.position);
			float h = HalfHeight(local.z);
			if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3((local.x / (h * aspect) + 1f) / 2f, (local.y / h + 1f) / 2f, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			return ViewportToWorldPoint(new Vector3(screen.x / Screen.width, screen.y / Screen.height, screen.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 v = WorldToViewportPoint(world);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}
}
