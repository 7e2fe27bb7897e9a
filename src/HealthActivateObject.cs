/*
 * Shows and hides linked GameObjects as the character's health crosses set fractions of its
 * maximum. It finds a Health component on this object or its children. It rereads health after
 * setup and on every frame where the value has changed. Each entry is switched on when health
 * falls below belowActivate times the maximum, and switched off again when health rises above it.
 * Entries whose index differs from activationIndex are forced off, and switching an entry on can
 * post a Fabric audio event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Fabric;


/// <summary>
/// Script to link health to game objects. Attach to an ai character. Tie in a bunch
/// of game objects with health values and it will active/deactive them as appropriate
/// </summary>
[Serializable]
public class HealthActivatedObject
{
    public GameObject gameObj;
    /// <summary>
    /// Records the last state this script gave gameObj. It decides whether the entry is tested for
    /// switching on or for switching off.
    /// </summary>
    public bool activated;
    /// <summary>
    /// Fraction of maximum health. With the default of -1 the threshold is negative, so for
    /// non-negative health an entry never switches on.
    /// </summary>
    public float belowActivate = -1.0f;
    /// <summary>
    /// An index of -1 makes the entry apply whatever activationIndex is. Any other value must equal
    /// activationIndex, or the object is forced off.
    /// </summary>
    public int index = -1;
    public string activateAudio = string.Empty;
}

public class HealthActivateObject : MonoBehaviour, IPoolRecycleable
{
#pragma warning disable 0649
    public float activationIndex = 0.0f;

    /// <summary>
    /// The list containing character health/game object activation
    /// </summary>
    public List<HealthActivatedObject> objectList = new List<HealthActivatedObject>();
    #pragma warning restore 0649

    private Health aiHealthComponent;
    /// <summary>
    /// Both stay at -1 until a Health component is found. Update compares against previousHealth to
    /// detect a change.
    /// </summary>
    private float previousHealth = -1.0f;
    private float maximumHealth = -1.0f;

    void Start()
    {
        Initialise();
    }

    void Initialise()
    {
        // Maximum health is read only here, so a later change to MaxHealth is not seen until
        // Initialise runs again.
        if (HealthOK())
        {
            previousHealth = aiHealthComponent.health;
            maximumHealth = aiHealthComponent.MaxHealth;
        }

        ProcessHealthActivatedObjects();
    }

    void IPoolRecycleable.PoolObject_Warmup()
    {
    }

    void IPoolRecycleable.PoolObject_OnDestroy()
    {
    }

    public void PoolObject_Start()
    {
        // Re-runs the same setup as Start, so a reused instance reads its Health values again.
        Initialise();
    }

    void Update()
    {
        // Update does not call HealthOK. If no Health was found during setup, this check fails
        // every frame and nothing is processed until Initialise runs again.
        if (aiHealthComponent != null && previousHealth != aiHealthComponent.health)
        {
            ProcessHealthActivatedObjects();
        }
    }

    private bool HealthOK()
    {
        if (aiHealthComponent == null)
        {
            // GetComponentInChildren also searches this object itself. The result is cached, so
            // the search happens only until a Health is found.
            aiHealthComponent = GetComponentInChildren<Health>();
        }

        return aiHealthComponent != null;
    }

    private void ProcessHealthActivatedObjects()
    {
        if (HealthOK())
        {
            // Refreshing previousHealth here stops Update from reprocessing until health changes
            // again.
            previousHealth = aiHealthComponent.health;

            foreach (HealthActivatedObject hao in objectList)
            {
                //Need to set the gameobject active...
                bool activationValue = true;
                bool changeActivation = false;

                // Mismatched entries are switched off on every pass, even if they are already off.
                // Their audio is never posted, because that only happens when switching on.
                if (activationIndex != hao.index && hao.index != -1)
                {
                    activationValue = false;
                    changeActivation = hao.gameObj != null;
                }
                else
                {
                    if (hao.activated == false)
                    {
                        // For example, with a maximum of 100 and belowActivate 0.5, health of 40
                        // turns the object on because 50 > 40. Healing to 60 later turns it off.
                        // At exactly 50 neither comparison holds, so nothing changes.
                        if (hao.belowActivate * maximumHealth > previousHealth)
                        {
                            if (hao.gameObj != null)
                            {
                                activationValue = true;
                                changeActivation = true;
                            }
                        }
                    }
                    else
                    {
                        if (hao.belowActivate * maximumHealth < previousHealth)
                        {
                            if (hao.gameObj != null)
                            {
                                activationValue = false;
                                changeActivation = true;
                            }
                        }
                    }
                }

                if (changeActivation == true)
                {
                    hao.activated = activationValue;
                    hao.gameObj.SetActive(activationValue);

                    // Audio is posted only when an object is switched on and a non-empty event
                    // name is set.
                    if (activationValue == true && hao.activateAudio != string.Empty)
                    {
                        Fabric.EventManager.Instance.PostEvent(hao.activateAudio, gameObject);
                    }
                }
            } //End foreach
        }
    }
}
