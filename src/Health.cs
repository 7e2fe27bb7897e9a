using System;
using UnityEngine;

/// <summary>
/// The health of a character: current and maximum health, damage, healing, the death event and
/// the health bar shown over it.
/// </summary>
public class Health : MonoBehaviour
{
	public float health;
	public EnemyHealthBar EnemyHealthBar;

	public event Action onDeathEvent;

	public float MaxHealth { get; private set; }

	public bool IsDead()
	{
		throw new NotImplementedException();
	}

	public bool WasRecentlyAlive()
	{
		throw new NotImplementedException();
	}

	public float NormalisedHealth()
	{
		throw new NotImplementedException();
	}

	public void SetDamage(float damage)
	{
		throw new NotImplementedException();
	}

	public void SetFullHealth(float baseHealth, float multiplier)
	{
		throw new NotImplementedException();
	}

	public void IncrementHealth(float amount)
	{
		throw new NotImplementedException();
	}

	public void Reset()
	{
		throw new NotImplementedException();
	}

	public void MakeDynamic(int mode)
	{
		throw new NotImplementedException();
	}

	public void ClearHealthBar()
	{
		throw new NotImplementedException();
	}

	public void DestroyHudIcons()
	{
		throw new NotImplementedException();
	}
}
