// Stand-in for the Fabric audio middleware's EventAction enum (the values the game names; it also casts 16).
namespace Fabric
{
	public enum EventAction
	{
		PlaySound,
		StopSound,
		PauseSound,
		UnpauseSound,
		SetVolume,
		StopSoundAtEndOfCurrentCycle,
		SetDSPParameter,
		StopAll
	}
}
