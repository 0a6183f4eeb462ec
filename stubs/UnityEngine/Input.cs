// Stand-in for Unity's UnityEngine API: Input (fed by the host), Touch, KeyCode and the on-screen keyboard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		/// <summary>For the host: a touch of the given finger at a screen position (pixels, origin bottom left).</summary>
		public Touch(int fingerId, Vector2 position, TouchPhase phase)
		{
			this.fingerId = fingerId;
			this.position = position;
			this.phase = phase;
		}

		public int fingerId { get; private set; }
		public Vector2 position { get; private set; }
		public TouchPhase phase { get; private set; }

		internal Touch Next()
		{
			Touch t = this;
			if (phase == TouchPhase.Began || phase == TouchPhase.Moved) t.phase = TouchPhase.Stationary;
			return t;
		}
	}

	/// <summary>
	/// Unity's input, fed by the host between frames. SetKey, SetMouse and SetTouches change the
	/// state that the next frame sees; PressKey and Tap queue one step per frame (press, then
	/// release). GetKeyDown/Up compare a frame with the one before it (between frames: the last
	/// frame with the one before it). A touch that ended is gone
	/// the frame after; one that began becomes Stationary.
	/// </summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_PrevKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_LastKeys = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static readonly Queue<Action> s_Steps = new Queue<Action>();
		static List<Touch> s_Touches = new List<Touch>();
		static bool s_TouchesFed;
		static bool s_Mouse, s_PrevMouse, s_LastMouse;

		public static Vector3 mousePosition { get; private set; }

		public static int touchCount { get { return s_Touches.Count; } }

		public static Touch GetTouch(int index) { return s_Touches[index]; }

		public static Touch[] touches { get { return s_Touches.ToArray(); } }

		public static bool GetKey(KeyCode key) { return s_LastKeys.Contains(key); }

		/// <summary>By Unity's key name ("escape", "space", "return", "joystick button 3"...).</summary>
		public static bool GetKey(string name) { return s_LastKeys.Contains(KeyFromName(name)); }

		public static bool GetKeyDown(KeyCode key) { return s_LastKeys.Contains(key) && !s_PrevKeys.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return !s_LastKeys.Contains(key) && s_PrevKeys.Contains(key); }

		/// <summary>Only button 0 (the left button) is modelled.</summary>
		public static bool GetMouseButtonUp(int button) { return button == 0 && !s_LastMouse && s_PrevMouse; }

		public static float GetAxis(string axisName)
		{
			float v;
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		// ---- host side ----

		/// <summary>Holds or releases a key from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool held)
		{
			if (held) s_Keys.Add(key);
			else s_Keys.Remove(key);
		}

		/// <summary>Queues a key press: held for one frame, released the frame after.</summary>
		public static void PressKey(KeyCode key)
		{
			s_Steps.Enqueue(() => s_Keys.Add(key));
			s_Steps.Enqueue(() => s_Keys.Remove(key));
		}

		/// <summary>Moves the mouse and holds or releases its left button from the next frame on.</summary>
		public static void SetMouse(Vector3 position, bool buttonHeld)
		{
			mousePosition = position;
			s_Mouse = buttonHeld;
		}

		/// <summary>The touches of the next frame.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			s_Touches = new List<Touch>(touches);
			s_TouchesFed = true;
		}

		/// <summary>Queues a tap at a screen position: Began on one frame, Ended on the next.</summary>
		public static void Tap(Vector2 screenPosition)
		{
			s_Steps.Enqueue(() => SetTouches(new Touch(0, screenPosition, TouchPhase.Began)));
			s_Steps.Enqueue(() => SetTouches(new Touch(0, screenPosition, TouchPhase.Ended)));
		}

		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

		/// <summary>True while queued presses or taps are still waiting for frames.</summary>
		public static bool HasQueuedInput { get { return s_Steps.Count > 0; } }

		internal static void BeginFrame()
		{
			s_PrevKeys.Clear();
			s_PrevKeys.UnionWith(s_LastKeys);
			s_PrevMouse = s_LastMouse;
			if (s_Steps.Count > 0) s_Steps.Dequeue()();
			s_LastKeys.Clear();
			s_LastKeys.UnionWith(s_Keys);
			s_LastMouse = s_Mouse;
			if (!s_TouchesFed)
			{
				List<Touch> next = new List<Touch>();
				foreach (Touch t in s_Touches)
					if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) next.Add(t.Next());
				s_Touches = next;
			}
			s_TouchesFed = false;
		}

		internal static void Reset()
		{
			s_Keys.Clear();
			s_PrevKeys.Clear();
			s_LastKeys.Clear();
			s_Axes.Clear();
			s_Steps.Clear();
			s_Touches = new List<Touch>();
			s_TouchesFed = false;
			s_Mouse = s_PrevMouse = s_LastMouse = false;
			mousePosition = Vector3.zero;
		}

		static KeyCode KeyFromName(string name)
		{
			switch (name)
			{
				case "backspace": return KeyCode.Backspace;
				case "return": return KeyCode.Return;
				case "escape": return KeyCode.Escape;
				case "space": return KeyCode.Space;
				case "enter": return KeyCode.KeypadEnter;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "right": return KeyCode.RightArrow;
				case "left": return KeyCode.LeftArrow;
			}
			int n;
			if (name != null && name.StartsWith("joystick button ") && int.TryParse(name.Substring(16), out n) && n >= 0 && n < 20)
				return (KeyCode)(330 + n);
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumbersAndPunctuation = 2,
		URL = 3,
		NumberPad = 4,
		PhonePad = 5,
		NamePhonePad = 6,
		EmailAddress = 7
	}

	/// <summary>The on-screen keyboard. The host types through current: set text, then done.</summary>
	public sealed class TouchScreenKeyboard
	{
		public static bool hideInput { get; set; }

		/// <summary>For the host: the keyboard opened last (null before any).</summary>
		public static TouchScreenKeyboard current { get; private set; }

		public string text { get; set; }
		public bool active { get; set; }

		/// <summary>Set by the host when the user finishes typing.</summary>
		public bool done { get; set; }

		TouchScreenKeyboard() { }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			current = new TouchScreenKeyboard { text = text ?? "", active = true };
			return current;
		}
	}
}
