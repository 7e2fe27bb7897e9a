/*
 * Checks that TimeModifier scales delta time down its transform subtree and that DecodeTime folds
 * a time into a [start, end] range under each clamp mode, counting whole wraps in the ref
 * argument.
 */
using UnityEngine;
using Xunit;

public class TimeModifierTests : EngineReset
{
	[Fact]
	public void ParentTimeScaleScalesTheDeltaTimeOfItsSubtree()
	{
		TimeManager.Create();
		var parent = new GameObject("parent").AddComponent<TimeModifier>();
		var child = new GameObject("child").AddComponent<TimeModifier>();
		child.transform.parent = parent.transform;
		var grandchild = new GameObject("grandchild").AddComponent<TimeModifier>();
		grandchild.transform.parent = child.transform;
		var outside = new GameObject("outside").AddComponent<TimeModifier>();
		// Scales multiply down the hierarchy: the child inherits 0.1 x 2 = 0.2, and the
		// grandchild's 0.5 gives 0.2 x 0.5 = 0.1. The outside modifier has no scaled ancestor and
		// keeps the raw 0.1.
		parent.TimeScale = 2f;
		grandchild.TimeScale = 0.5f;

		for (int i = 0; i < 5; i++)
		{
			PlayerLoop.RunFrame(0.1f);
		}

		Assert.Equal(0.2f, parent.DeltaTime, 4);
		Assert.Equal(0.2f, child.DeltaTime, 4);
		Assert.Equal(0.1f, grandchild.DeltaTime, 4);
		Assert.Equal(0.1f, outside.DeltaTime, 4);
		Assert.True(parent.LocalTime > outside.LocalTime);
	}

	[Fact]
	public void ClampModesWrapTime()
	{
		int increments = 0;
		// Times count from start 1 over length 2: Loop gives 1 + (4.5 mod 2) = 1.5 and adds the
		// two whole lengths to increments. PingPong gives 2.5, still on the forward leg; Clamp
		// pins 7 to the end 3; Linear just offsets: 1 + 7 = 8.
		Assert.Equal(1.5f, TimeModifier.DecodeTime(1f, 3f, TimeModifier.ClampModes.Loop, 4.5f, ref increments), 4);
		Assert.Equal(2, increments);
		Assert.Equal(2.5f, TimeModifier.DecodeTime(1f, 3f, TimeModifier.ClampModes.PingPong, 2.5f, ref increments), 4);
		Assert.Equal(3f, TimeModifier.DecodeTime(1f, 3f, TimeModifier.ClampModes.Clamp, 7f, ref increments), 4);
		Assert.Equal(8f, TimeModifier.DecodeTime(1f, 3f, TimeModifier.ClampModes.Linear, 7f, ref increments), 4);
	}
}
