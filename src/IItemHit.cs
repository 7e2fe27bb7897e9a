/*
 * Interface told of a hit, with health before and after it.
 */
using UnityEngine;

public interface IItemHit
{
    void OnHit(HitInfo hitInfo, float healthBefore, float healthAfter);
}
