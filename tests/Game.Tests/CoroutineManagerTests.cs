/*
 * Checks that ICoroutineManagerImpl counts managed coroutines until they end: waits of 0.15 s and
 * 0.35 s are started, then time advances in 0.1 s frames.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class CoroutineManagerTests : EngineReset
{
	static IEnumerator Wait(float seconds)
	{
		yield return new WaitForSeconds(seconds);
	}

	[Fact]
	public void CountsRunningCoroutinesUntilTheyEnd()
	{
		var owner = new GameObject("owner");
		var impl = new ICoroutineManagerImpl(owner);
		impl.GetCoroutineManager().StartManagedCoroutine(Wait(0.15f));
		impl.GetCoroutineManager().StartManagedCoroutine(Wait(0.35f));
		Assert.Equal(2, impl.RunningCoroutines());

		PlayerLoop.RunFrame(0.1f);
		PlayerLoop.RunFrame(0.1f);
		// At 0.2 s only the 0.15 s wait has ended; at 0.4 s both have.
		Assert.Equal(1, impl.RunningCoroutines());

		PlayerLoop.RunFrame(0.1f);
		PlayerLoop.RunFrame(0.1f);
		Assert.Equal(0, impl.RunningCoroutines());
	}
}
