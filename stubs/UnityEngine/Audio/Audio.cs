// Part of the stand-in for the Unity engine: audio. Nothing is heard; the objects keep what is set.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal AudioClip()
		{
		}

		/// <summary>Length in seconds; a blank placeholder clip has none.</summary>
		public float length { get; internal set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float time { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void Pause()
		{
			isPlaying = false;
		}
	}

	public class AudioListener : Behaviour
	{
	}

	public static class AudioSettings
	{
		public static int outputSampleRate { get; set; } = 44100;
	}
}
