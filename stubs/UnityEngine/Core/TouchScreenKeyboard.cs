// Part of the stand-in for the Unity engine (assembly UnityEngine): TouchScreenKeyboard, the
// device's on-screen keyboard. One keyboard is open at a time. A test or the host plays the player:
// Type leaves the given text in the open keyboard, End ends it (done, or cancelled), as Input
// takes touches; closing it (active = false) ends it without a player.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		static TouchScreenKeyboard s_Open;

		public string text { get; set; }
		public bool done { get; private set; }
		public bool wasCanceled { get; private set; }

		public bool active
		{
			get { return s_Open == this; }
			set
			{
				if (!value && s_Open == this)
					s_Open = null;
			}
		}

		public static TouchScreenKeyboard Open(string text)
		{
			s_Open = new TouchScreenKeyboard();
			s_Open.text = text;
			return s_Open;
		}

		// Feeding the player's part (for tests and the host); each does nothing while no keyboard is open.

		// The text the player leaves in the open keyboard's box.
		public static void Type(string text)
		{
			if (s_Open != null)
				s_Open.text = text;
		}

		// The player ends the open keyboard: done, or cancelled (its back key).
		public static void End(bool cancel)
		{
			if (s_Open == null)
				return;
			s_Open.done = true;
			s_Open.wasCanceled = cancel;
			s_Open = null;
		}

		internal static void Reset()
		{
			s_Open = null;
		}
	}
}
