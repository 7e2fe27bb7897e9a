/*
 * Singleton 3D progress bar for a raid hit total, shown as a plain number and as a bar filled by
 * value over maximum. All of its state is in static fields shared by every caller. When
 * AdjustHealth drops the value to zero, it notifies the cover point manager.
 */
using UnityEngine;

public sealed class HUD_RaidHits : HUD_3DProgressBarBase
{
    public UITextBlockCustom healthText;

    private static HUD_RaidHits instance;
    public static HUD_RaidHits Instance
    {
        get
        {
            if (instance == null)
            {
                // Keeps the last match, inactive ones included, that has a parent transform; with
                // none found Instance stays null and the next access searches again.
                HUD_RaidHits[] _instances = (Resources.FindObjectsOfTypeAll(typeof(HUD_RaidHits)) as HUD_RaidHits[]);
                foreach (HUD_RaidHits _instance in _instances)
                {
                    if (_instance.transform.parent != null)
                    {
                        instance = _instance;
                    }
                }
            }
            return instance;
        }
    }

    public static bool ValidInstance()
    {
        return instance != null;
    }


    public static float NormalisedHealth
    {
        get { return Instance.NormalisedValue; }
        set { Instance.NormalisedValue = value; }
    }


    private static CA healthValue = new CA(-1f, -1f);
    private static float healthMax = -1.0f;

    /// <summary>
    /// healthMax starts at -1, so the first call always applies, later ones only with initialSet;
    /// the value is reset to the new maximum.
    /// </summary>
    public static void SetMaxHealth(float newHealth, bool initialSet)
    {
        //However - max health still gets set by the player creation, so we need to allow that through, but not when the HUD is trying to set it.
        if ((healthMax < 0.0f) || initialSet)
        {
            healthMax = newHealth;
            SetHealth(newHealth);
        }
    }


    private static bool showInverse = false;

    public static void SetHealth(float newHealth)
    {
        if (newHealth != healthValue.val())
        {
            healthValue = new CA(newHealth, newHealth);

            if (Instance.healthText != null)
            {
                int healthInt = (int)newHealth;
                if (showInverse)
                {
                    // Shows the gap to the maximum instead, so max 20 and value 5 show 15.
                    healthInt = (int)(healthMax - newHealth);
                }

                string textToSet = healthInt.ToString();
                
                Instance.healthText.Text = textToSet;
                Instance.healthText.Refresh();
            }

            float normHealth = healthValue.val() / healthMax;
            ForceHealthBarUpdate(normHealth);
        }
    }

    public static float Health()
    {
        return healthValue.val();
    }

    public static float MaxHealth()
    {
        return healthMax;
    }

    public static void ForceHealthBarUpdate(float fNorm)
    {
        Instance.ForceNormalisedValue(fNorm);
    }

    public static void AdjustHealth(float adjustAmount)
    {
        float newHealth = Mathf.Clamp(healthValue.val() + adjustAmount, 0.0f, healthMax);
        SetHealth(newHealth);
        // Checked after every adjustment, so each call that leaves the value at zero calls
        // BossIsDead again, even when SetHealth skipped an unchanged value.
        if (IsDead())
        {
            CoverPointManager.Instance.BossIsDead();
        }
    }

    public static bool IsDead()
    {
        return (healthValue.val() <= 0);
    }

    public static void ShowInverse(bool inv)
    {
        showInverse = inv;
        Instance.invertValue = inv;
    }
}
