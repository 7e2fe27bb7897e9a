/*
 * Interface for items that destroy themselves when asked.
 */
using UnityEngine;

public interface IItem
{
    void DestroyItem();
}
