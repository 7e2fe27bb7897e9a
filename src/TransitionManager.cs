/*
 * Full-screen transitions between the menu and levels: transition out and hold the screen,
 * transition back in, and poll for the end.
 */
using System;
using UnityEngine;

public static class TransitionManager
{
	public enum Type
	{
		fade,
	}

	/// <summary>Seconds (unscaled) that a fade in or out takes.</summary>
	private const float fadeTime = 0.5f;

	// The overlay lives in the global scenes: before Init there is nothing to fade.
	private static bool initialised;
	private static bool running;
	private static float startTime;

	public static void Init()
	{
		initialised = true;
		ForceStopTransition();
	}

	public static void StartTransitionIn(Type type)
	{
		Start();
	}

	public static void StartTransitionOutAndHold(Type type)
	{
		Start();
	}

	/// <summary>
	/// True once the running fade has had its time (a fade out then holds the screen covered).
	/// </summary>
	public static bool TransitionComplete()
	{
		if (running && Time.unscaledTime - startTime >= fadeTime)
		{
			running = false;
		}
		return !running;
	}

	public static void ForceStopTransition()
	{
		running = false;
	}

	private static void Start()
	{
		running = initialised;
		startTime = Time.unscaledTime;
	}
}
