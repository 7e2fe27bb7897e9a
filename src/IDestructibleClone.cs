/*
 * Interface for objects that produce a MonoBehaviour clone for destructible use.
 */
using UnityEngine;

public interface IDestructibleClone
{
    MonoBehaviour CloneForDestructible();
}
