/*
 * Interface for pooled objects, with warm-up, start and destroy hooks.
 */
using UnityEngine;

public interface IPoolRecycleable
{
	void PoolObject_Warmup();
	void PoolObject_Start();
	void PoolObject_OnDestroy();
}
