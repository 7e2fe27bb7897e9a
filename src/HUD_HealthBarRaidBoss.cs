/*
 * Drives the raid boss health bar from static fields: SetHealth formats the optional health text
 * and forces the bar to health over maximum, while AdjustHealth clamps changes and reports death
 * to CoverPointManager. healthMax starts at -1, marking it unset until SetMaxHealth runs.
 */
using UnityEngine;

public sealed class HUD_HealthBarRaidBoss : HUD_3DProgressBarBase
{

	//boilerplate for finding the instance
	static HUD_HealthBarRaidBoss instance;
	public static HUD_HealthBarRaidBoss Instance
	{
		get
		{
			// Only while uncached, searches all loaded objects and keeps the last one whose
			// transform has a parent; finding none returns null.
			if (instance == null)
			{
				HUD_HealthBarRaidBoss[] objs = Resources.FindObjectsOfTypeAll(typeof(HUD_HealthBarRaidBoss)) as HUD_HealthBarRaidBoss[];
				
				foreach (HUD_HealthBarRaidBoss newObs in objs)
				{
					if (newObs.transform.parent != null)
					{
						instance = newObs;
					}
				}
			}
			return instance;
		}
	}

	//if you need to check if the instance exists w/o calling it,
	//since the getter searches for instances!
	public static bool ValidInstance()
	{
		return (instance != null);
	}

	public static float NormalisedHealth
	{
		get
		{
			return Instance.NormalisedValue;
		}
		
		set
		{
			Instance.NormalisedValue = value;
		}
	}

	static CA healthValue = new CA(-1,-1);
	static float healthMax = -1;
	static bool showInverse = false;
	static bool showCash = false;

	public static void SetMaxHealth(float newHealth, bool initialSet)
	{
		// Once a maximum is set, calls without initialSet are ignored; setting it also fills
		// health to the maximum.
		if (healthMax < 0 || initialSet) {
			healthMax = newHealth;
			SetHealth (newHealth);
		}
	}

	public static void SetHealth(float newHealth)
	{
		// An unchanged value skips both the text and the bar update.
		if (newHealth != healthValue.val ()) {
			healthValue = new CA(newHealth, newHealth);

			if(Instance.healthText != null)
			{
				int printHealth = (int)newHealth;
				// With maximum 200 and health 50, inverse text shows 150, or "$150" with cash on.
				if (showInverse) {
					printHealth = (int)(healthMax - newHealth);
				}

				string hText;
				if(showCash)
				{
					hText = "$" + printHealth;
				}
				else
				{
					hText = "" + printHealth;
				}
				Instance.healthText.Text = hText;
				Instance.healthText.Refresh();
			}

			// Health 50 of 200 forces the bar to 0.25.
			float adjusted = healthValue.val ()/healthMax;
			ForceHealthBarUpdate (adjusted);
		}
	}

	public static float Health(){	return healthValue.val ();}
	public static float MaxHealth(){	return healthMax;}

	public static void ForceHealthBarUpdate(float fNorm)
	{
		Instance.ForceNormalisedValue(fNorm);
	}

	public static void AdjustHealth(float adjustAmount)
	{
		// Health 30 adjusted by -50 clamps to 0 and reports the boss dead.
		float calcHealth = Mathf.Clamp(healthValue.val () + adjustAmount, 0, healthMax);
		SetHealth(calcHealth);

		if( IsDead() )
		{
			MonoSingletonAuto<CoverPointManager>.Instance.BossIsDead();
		}
	}

	public static bool IsDead()
	{
		return healthValue.val () <= 0;
	}

	public static void ShowInverse(bool inv)
	{
		showInverse = inv;
		Instance.invertValue = inv;
	}

	public static void ShowCash(bool csh)
	{
		showCash = csh;
	}

	public UITextBlockCustom healthText;
}
