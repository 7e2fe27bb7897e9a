// Does Unity's part of starting the game and no more: makes the objects that the first scene holds
// (DebugGlobal, and GameFlowController with its boot camera), then runs frames at a fixed step,
// paced in real time, until Application.Quit or the number of seconds given as the first argument
// (default 20).
// The engine's log (Debug.Log, warnings, errors, exceptions) goes to the console as it happens.
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
	const float FrameStep = 1.0f / 30.0f;

	public static int Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 20.0f;

		new GameObject("DebugGlobal", typeof(DebugGlobal));
		GameObject start = new GameObject("GameFlowController");
		start.SetActive(false);
		GameObject bootCamera = new GameObject("Boot Camera", typeof(Camera));
		bootCamera.transform.parent = start.transform;
		start.AddComponent<GameFlowController>().bootCamera = bootCamera.GetComponent<Camera>();
		start.SetActive(true);

		Stopwatch clock = Stopwatch.StartNew();
		int frames = 0;
		while (!Application.quitRequested && clock.Elapsed.TotalSeconds < seconds)
		{
			PlayerLoop.RunFrame(FrameStep);
			frames++;
			int ahead = (int)(frames * FrameStep * 1000.0 - clock.Elapsed.TotalMilliseconds);
			if (ahead > 0)
			{
				Thread.Sleep(ahead);
			}
		}

		System.Console.WriteLine("[Host] " + frames + " frames in " + clock.Elapsed.TotalSeconds.ToString("0.0", CultureInfo.InvariantCulture) + " s; "
			+ (Application.quitRequested ? "Application.Quit was called" : "time is up") + "; last level asked for: " + (Application.loadedLevelName ?? "none")
			+ "; script exceptions: " + PlayerLoop.LoggedExceptions.Count);
		return 0;
	}
}
