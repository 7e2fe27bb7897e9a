/*
 * Interface reporting an item's starting and current health as floats.
 */
using UnityEngine;

public interface IItemHealth
{
    float StartingHealth();
    float CurrentHealth();
}
