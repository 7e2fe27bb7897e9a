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

	private int dynamicMode;
	private int deathFrame = -1;

	public bool IsDead()
	{
		return health <= 0f;
	}

	/// <summary>Alive, or died in this frame (so the killing hit still lands).</summary>
	public bool WasRecentlyAlive()
	{
		return MaxHealth > 0f && (!IsDead() || deathFrame == Time.frameCount);
	}

	public float NormalisedHealth()
	{
		if (MaxHealth <= 0f)
		{
			return 0f;
		}
		return health / MaxHealth;
	}

	public void SetDamage(float damage)
	{
		if (IsDead())
		{
			return;
		}
		health -= damage;
		if (IsDead())
		{
			deathFrame = Time.frameCount;
			if (onDeathEvent != null)
			{
				onDeathEvent();
			}
		}
	}

	/// <summary>Sets the current health and the maximum it may reach (the player passes its
	/// profile health and its health attribute).</summary>
	public void SetFullHealth(float baseHealth, float maxHealth)
	{
		MaxHealth = Mathf.Max(baseHealth, maxHealth);
		health = baseHealth;
	}

	public void IncrementHealth(float amount)
	{
		if (IsDead())
		{
			return;
		}
		health = Mathf.Min(health + amount, MaxHealth);
	}

	public void Reset()
	{
		health = MaxHealth;
		deathFrame = -1;
	}

	public void MakeDynamic(int mode)
	{
		dynamicMode = mode;
	}

	public void ClearHealthBar()
	{
		if (EnemyHealthBar != null)
		{
			EnemyHealthBar.gameObject.SetActive(false);
		}
	}

	public void DestroyHudIcons()
	{
		if (EnemyHealthBar != null)
		{
			Destroy(EnemyHealthBar.gameObject);
			EnemyHealthBar = null;
		}
	}
}
