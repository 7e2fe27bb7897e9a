using UnityEngine;

/// <summary>Each test class derives from this, so every test starts from an empty engine.</summary>
public abstract class EngineReset
{
	protected EngineReset()
	{
		PlayerLoop.Reset();
		// an earlier test's Application.Quit leaves the auto singletons refusing to be made again
		MenuFixture.ClearQuit();
	}
}
