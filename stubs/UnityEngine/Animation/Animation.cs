// Part of the stand-in for the Unity engine: the legacy Animation component has no clips here, so
// nothing plays.
using System;

namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public sealed class Animation : Behaviour
	{
		/// <summary>False: there is no clip to play.</summary>
		public bool Play()
		{
			return false;
		}

		/// <summary>False: there is no clip to play.</summary>
		public bool Play(PlayMode mode)
		{
			return false;
		}

		public void Stop()
		{
		}
	}
}
