/*
 * Exercises start-up and utility code against an engine that the EngineReset base class resets:
 * debug flags pushed into manager singletons, class and singleton dumps, named variables with
 * change handlers and modifiers, rect, hash and angle helpers, device settings, frame-driven
 * effect components, logging and texture compositing. Tests that check console output swap
 * System.Console's writers for string writers and put the old ones back in finally blocks, so a
 * failed assertion does not leave later tests writing into a dead capture. Frame-driven tests
 * advance the engine through PlayerLoop.RunFrame with fixed steps, which keeps every expected
 * value exact.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Debug flags, dumps, and the utilities whose code is all in the first commit.</summary>
public class StartUtilityTests : EngineReset
{
	/// <summary>
	/// One thirtieth of a second; thirty RunFrame calls with it add up to one second of game time,
	/// which the effect test's expected angle and wave value rely on.
	/// </summary>
	const float Frame = 1.0f / 30.0f;

	/// <summary>
	/// Runs the action with Console.Error redirected into a string writer and returns whatever it
	/// wrote. The previous writer is restored in finally, so if the action throws, the exception
	/// propagates, nothing is returned and the error stream is still intact.
	/// </summary>
	static string CaptureError(Action action)
	{
		TextWriter saved = System.Console.Error;
		StringWriter captured = new StringWriter();
		System.Console.SetError(captured);
		try
		{
			action();
		}
		finally
		{
			System.Console.SetError(saved);
		}
		return captured.ToString();
	}

	[Fact]
	public void DebugGlobalPushesItsFlagsIntoTheManagers()
	{
		// OnCoreInit is static but reads the flags from the live DebugGlobal component and sets a
		// flag on the GameFlowController, so both objects must exist before the call.
		DebugGlobal debug = new GameObject("DebugGlobal", typeof(DebugGlobal)).GetComponent<DebugGlobal>();
		debug.forceAssetBundles = true;
		debug.force512Scenes = true;
		GameFlowController flow = new GameObject("GameFlowController", typeof(GameFlowController)).GetComponent<GameFlowController>();

		DebugGlobal.OnCoreInit();

		Assert.True(MonoSingletonAuto<AssetManager>.Instance.useAssetBundles);
		Assert.True(MonoSingletonAuto<SceneManager>.Instance.debugForce512Scenes);
		Assert.True(flow.enableInactivityTimeOut);
		// Saving a scene resets the debug flags: forceAssetBundles goes back to false and
		// newTutorial ends up true.
		debug.OnWillSaveScene();
		Assert.False(debug.forceAssetBundles);
		Assert.True(debug.newTutorial);
	}

	[Fact]
	public void DumpsListClassesAndWalkSingletons()
	{
		// DumpClasses writes to Console.Error. The check covers both game classes and engine
		// assemblies in the listing.
		string dump = CaptureError(Core.DumpClasses);
		Assert.Contains("Class : GameFlowController", dump);
		Assert.Contains("Assembly : UnityEngine", dump);

		// Creates one CameraManager so the walk has a singleton to visit. Even with the verbose
		// flag the dump must write nothing to the error stream, and the doubleton check must not
		// throw.
		MonoSingletonAuto<CameraManager>.Create();
		Assert.Equal(string.Empty, CaptureError(() => SingletonGlobals.DebugDumpSingletons("boot", true)));
		SingletonGlobals.DoubletonSafetyCheck();
	}

	/// <summary>
	/// Minimal concrete subclass: the generic base cannot do arithmetic on int by itself, so these
	/// two overrides supply it.
	/// </summary>
	sealed class Health : ProcessedNamedVariable<int>
	{
		public Health(string name) : base(name) { }
		protected override int Add(int a, int b) { return a + b; }
		protected override int Subtract(int a, int b) { return a - b; }
	}

	[Fact]
	public void NamedVariablesNotifyChangesAndStackModifiers()
	{
		NamedVariable<int> score = new NamedVariable<int>("score");
		List<string> changes = new List<string>();
		score.RegisterChangedNotification((name, value, old) => changes.Add(name + ":" + old + "->" + value));
		score.Value = 5;
		// Assigning the value it already holds raises no notification, so the changes list gets no
		// second "0->5" or "5->5" entry.
		score.Value = 5;
		// The implicit conversion from a string yields the variable registered under that name.
		// Writing through found therefore changes score and reaches its handler with old value 5.
		NamedVariable<int> found = "score";
		found.Value = 7;
		Assert.Equal(new[] { "score:0->5", "score:5->7" }, changes);

		Health health = new Health("health");
		health.Value = 10;
		// Modifiers apply in registration order to the running value: 10 + 5 = 15, then 15 - 2 =
		// 13.
		health.RegisterModifier((name, value) => value + 5);
		health.RegisterModifier((name, value) => value - 2);
		Assert.Equal(13, health.ProcessedValue);
		// Dispose removes the name from the type's registry, so a lookup by "health" returns null
		// afterwards.
		health.Dispose();
		Assert.Null(NamedVariableType<int>.Get("health"));
	}

	[Fact]
	public void HelperRectsHashesAndAngleMaths()
	{
		Rect rc = new Rect(0, 0, 100, 50);
		// ShrinkRect(10) moves every edge in by 10: the corner goes from (0,0) to (10,10), width
		// 100 - 20 = 80, height 50 - 20 = 30.
		Assert.Equal(new Rect(10, 10, 80, 30), rc.ShrinkRect(10));
		// InflateRect(2) scales about the centre (50,25): the size doubles to 200 x 100, and the
		// corner becomes (50 - 100, 25 - 50) = (-50,-25).
		Assert.Equal(new Rect(-50, -25, 200, 100), rc.InflateRect(2));
		Assert.Equal(new Rect(5, -5, 100, 50), rc.OffsetRect(5, -5));

		uint[] words = { 1, 2, 3 };
		// Hashing three words one at a time from this seed, then finalizing with their length in
		// bytes (3 x 4 = 12), must equal GenerateHash32 over the whole array.
		uint h = 0x561ccd1b;
		foreach (uint w in words)
		{
			Helper.MM3AddHash(w, ref h);
		}
		Assert.Equal(Helper.GenerateHash32(words, 3), Helper.MM3Finalization(h, 12));
		Assert.NotEqual(Helper.GenerateHash32(words, 3), Helper.GenerateHash32(new uint[] { 1, 2, 4 }, 3));
		Assert.Equal(Helper.GenerateHash(new[] { 1, 2, 3 }), Helper.GenerateHash(new[] { 1, 2, 3 }));

		// AngleDiff takes the short way round: from 350° to 10° is 20°, not 340°.
		Assert.Equal(ZALVATIA.Math.DegToRad(20), ZALVATIA.Math.AngleDiff(ZALVATIA.Math.DegToRad(350), ZALVATIA.Math.DegToRad(10)), 4);
		// Wrap folds -1 into a range of size 4 to give 3, so the upper bound 4 itself is excluded.
		Assert.Equal(3, ZALVATIA.Math.Wrap(-1, 0, 4));
		// Rounding to one decimal place sends -1.25 away from zero to -1.3 rather than to the even
		// -1.2.
		Assert.Equal(-1.3f, ZALVATIA.Math.Round(-1.25f, 1), 4);
	}

	[Fact]
	public void DeviceSettingsApplyTheHardwareScores()
	{
		// Getting the instance applies the settings at once, including a fixed physics step of
		// 1/50 s and the quality settings checked below.
		DeviceSettings settings = MonoSingletonAuto<DeviceSettings>.Instance;
		Assert.Equal(1.0f / 50.0f, Time.fixedDeltaTime);
		// The default scores (150/150) reach an iPad2 but not an iPhone5.
		Assert.Equal(int.MaxValue, settings.GetMaxFeatureExpense());
		Assert.Equal(BlendWeights.TwoBones, QualitySettings.blendWeights);
		Assert.False(settings.IsMetalDevice());
		Assert.Equal(AnisotropicFiltering.Enable, QualitySettings.anisotropicFiltering);

		Hardware iPhone6 = new Hardware(Hardware.iDevice.iPhone6);
		Assert.True(iPhone6.iosIsMetalDevice);
		Assert.True(iPhone6.IsAtLeast(Hardware.iDevice.iPad4));
		// A None device is neither at least nor less than any model, so both comparisons are false
		// for it.
		Assert.False(new Hardware(Hardware.iDevice.None).IsAtLeast(Hardware.iDevice.iPadMini1));
		Assert.False(new Hardware(Hardware.iDevice.None).IsLessThan(Hardware.iDevice.iPadMini1));
	}

	[Fact]
	public void EffectComponentsAnimateOverFrames()
	{
		RotateObject spinner = new GameObject("Fan", typeof(RotateObject)).GetComponent<RotateObject>();
		// Speed is in degrees per second: thirty frames of 1/30 s turn the yaw to 90.
		spinner.Speed = 90.0f;
		// WobbleWave is no component, so RunFrame does not drive it; the loop calls Update once
		// per frame. After one second it gives Amplitude x sin(Speed x 1) = 2 sin 3.
		WobbleWave wave = new WobbleWave();
		wave.Amplitude = 2.0f;
		wave.Speed = 3.0f;
		float waved = 0.0f;

		// The animator drives the tint colour of the child's shared material from its curves. Red
		// ramps from 0 to 1 over one second, and the other channels are held at 1.
		GameObject glow = new GameObject("Glow", typeof(TimeModifier), typeof(SharedMaterialAnimator));
		GameObject child = new GameObject("Shard", typeof(MeshRenderer));
		child.transform.parent = glow.transform;
		child.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive"));
		SharedMaterialAnimator animator = glow.GetComponent<SharedMaterialAnimator>();
		animator.red = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		animator.green = animator.blue = animator.alpha = new AnimationCurve(new Keyframe(0, 1));

		for (int i = 0; i < 30; i++)
		{
			PlayerLoop.RunFrame(Frame);
			waved = wave.Update();
		}
		Assert.Equal(90.0f, spinner.transform.localEulerAngles.y, 2);
		Assert.Equal(Mathf.Sin(3.0f) * 2.0f, waved, 3);
		// SetLocalTime jumps the modifier's clock to 0.25 s. One more frame lets the animator
		// write that time's red into _TintColor, and the NotEqual check rules out red left at the
		// curve's start value.
		glow.GetComponent<TimeModifier>().SetLocalTime(0.25f);
		PlayerLoop.RunFrame(Frame);
		Material shared = child.GetComponent<MeshRenderer>().sharedMaterial;
		Assert.Equal(animator.red.Evaluate(0.25f), shared.GetColor("_TintColor").r, 3);
		Assert.NotEqual(0.0f, shared.GetColor("_TintColor").r);
	}

	[Fact]
	public void LogManagerIsSilentAndRemoteLogGoesToTheEngineLog()
	{
		TextWriter saved = System.Console.Out;
		StringWriter output = new StringWriter();
		System.Console.SetOut(output);
		try
		{
			string errors = CaptureError(() =>
			{
				ZALVATIALogManager.Debug("d");
				ZALVATIALogManager.Info("i");
				ZALVATIALogManager.Warning("w");
				ZALVATIALogManager.Error("e");
			});
			// None of the four log levels writes to either stream.
			Assert.Equal(string.Empty, errors + output);
			// The remote log line is checked after Console.Out is restored: exactly one line,
			// ending in the platform newline.
			ZALVATIARemoteLog.Log("Load Level : FrontEnd");
		}
		finally
		{
			System.Console.SetOut(saved);
		}
		Assert.Equal("Load Level : FrontEnd" + Environment.NewLine, output.ToString());
	}

	[Fact]
	public void CompositerBlendsEachLayerAtItsOffsetWithItsHueShift()
	{
		Texture2D grey = new Texture2D(2, 1);
		grey.SetPixels(new[] { new Color(0.5f, 0.5f, 0.5f, 1f), new Color(0.5f, 0.5f, 0.5f, 1f) });
		Texture2D red = new Texture2D(1, 1);
		red.SetPixels(new[] { new Color(1f, 0f, 0f, 1f) });
		TextureComposite composite = new TextureComposite();
		composite.textureLayers.Add(new TextureLayer { texture = grey });
		// The red layer covers only the grey's second pixel, offset one to the right, and is
		// multiplied in after a 120° hue shift.
		composite.textureLayers.Add(new TextureLayer { texture = red, offset = new Vector2(1, 0), hue = 120f, blendMode = TextureLayer.BlendMode.Multiply });
		TextureCompositer compositer = new GameObject("Compositer").AddComponent<TextureCompositer>();

		// Multiply gives green (0,1,0) x grey (0.5,0.5,0.5) = (0,0.5,0) at pixel 1. Pixel 0 has
		// only the grey under it.
		Color[] output = compositer.Composite(composite).GetPixels();
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), output[0]);
		// red turned green by the hue shift, multiplied into the grey under it
		Assert.Equal(new Color(0f, 0.5f, 0f, 1f), output[1]);
		// Compositing writes into a new texture and leaves the layer's source pixels unchanged.
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), grey.GetPixels()[1]);
	}
}
