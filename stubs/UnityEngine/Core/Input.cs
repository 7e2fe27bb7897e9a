// Part of the stand-in for the Unity engine (assembly UnityEngine): Input, Touch and KeyCode.
// A test or host feeds input with the public helpers below; it takes effect from the next frame
// (PlayerLoop.RunFrame), where GetMouseButtonDown/GetKeyDown and friends see it for that frame.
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
		RightShift = 303,
		LeftShift = 304,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Vector3 s_MousePosition;
		static readonly HashSet<int> s_Buttons = new HashSet<int>();
		static readonly HashSet<int> s_ButtonsDown = new HashSet<int>();
		static readonly HashSet<int> s_ButtonsUp = new HashSet<int>();
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
		static Touch[] s_Touches = new Touch[0];
		static readonly List<Action> s_Pending = new List<Action>();

		public static Vector3 mousePosition
		{
			get { return s_MousePosition; }
		}

		public static bool GetMouseButton(int button)
		{
			return s_Buttons.Contains(button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_ButtonsDown.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return s_ButtonsUp.Contains(button);
		}

		public static bool GetKey(KeyCode key)
		{
			return s_Keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_KeysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return s_KeysUp.Contains(key);
		}

		public static int touchCount
		{
			get { return s_Touches.Length; }
		}

		public static Touch[] touches
		{
			get { return (Touch[])s_Touches.Clone(); }
		}

		public static Touch GetTouch(int index)
		{
			return s_Touches[index];
		}

		// Feeding input (for tests and the host); each applies at the start of the next frame.

		public static void SetMousePosition(Vector3 position)
		{
			s_Pending.Add(() => s_MousePosition = position);
		}

		public static void PressMouseButton(int button)
		{
			s_Pending.Add(() =>
			{
				if (s_Buttons.Add(button))
					s_ButtonsDown.Add(button);
			});
		}

		public static void ReleaseMouseButton(int button)
		{
			s_Pending.Add(() =>
			{
				if (s_Buttons.Remove(button))
					s_ButtonsUp.Add(button);
			});
		}

		public static void PressKey(KeyCode key)
		{
			s_Pending.Add(() =>
			{
				if (s_Keys.Add(key))
					s_KeysDown.Add(key);
			});
		}

		public static void ReleaseKey(KeyCode key)
		{
			s_Pending.Add(() =>
			{
				if (s_Keys.Remove(key))
					s_KeysUp.Add(key);
			});
		}

		// The touches seen from the next frame on, until set again.
		public static void SetTouches(params Touch[] touches)
		{
			Touch[] copy = (Touch[])touches.Clone();
			s_Pending.Add(() => s_Touches = copy);
		}

		internal static void BeginFrame()
		{
			s_ButtonsDown.Clear();
			s_ButtonsUp.Clear();
			s_KeysDown.Clear();
			s_KeysUp.Clear();
			Action[] pending = s_Pending.ToArray();
			s_Pending.Clear();
			foreach (Action a in pending)
				a();
		}

		internal static void Reset()
		{
			s_Pending.Clear();
			BeginFrame();
			s_Buttons.Clear();
			s_Keys.Clear();
			s_Touches = new Touch[0];
			s_MousePosition = new Vector3(0f, 0f, 0f);
		}
	}
}
