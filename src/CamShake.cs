/*
 * Produces a decaying random camera offset for callers to read from shakeOffset. ActivateShake
 * scales the shared maximum duration and magnitude into per-shake limits and starts the countdown.
 * UpdateShake, called once per frame, picks a new offset every shakeHold seconds while the timer
 * runs and returns whether a shake is still active. ResetShake ends a shake at once.
 */
using System;
using ZALVATIA;
using UnityEngine;
using Random = ZALVATIA.Rand;

public class CamShake
{
    // Assigned per shake
    public float shakeTimer;
    public float shakeTimerLimit = 0.5f;
    public float shakeHoldTimer;
    public Vector3 shakeMagnitudeLimit = new Vector3(0.5f, 0.5f, 5.0f);
    public Vector3 shakeOffset;
    public float shakeAngle;

    // Assigned for all instances
    public float shakeTimerMax = 0.5f;
    public Vector3 shakeMagnitudeMax = new Vector3(0.5f, 0.5f, 5.0f);
    public float shakeHold = 0.025f;

    public void ResetShake(float duration = 1.0f, float magnitude = 1.0f)
    {
        // A negative hold timer makes the next active update pick a fresh offset immediately.
        shakeHoldTimer = -1.0f;
        shakeTimer = 0.0f;
    }

    public void ActivateShake(float duration = 1.0f, float magnitude = 1.0f)
    {
        // Example: duration 2 gives a 1.0 second shake. A duration of 0 leaves shakeTimer at 0, so
        // UpdateShake returns false and the division below is never reached.
        shakeTimerLimit = shakeTimerMax * duration;
        shakeMagnitudeLimit = shakeMagnitudeMax * magnitude;

        shakeHoldTimer = -1.0f;
        shakeTimer = shakeTimerLimit;
    }

    public bool UpdateShake()
    {
        if (shakeTimer > 0.0f)
        {
            if (shakeHoldTimer <= 0.0f)
            {
                // Magnitude falls linearly with the remaining time. With limit 0.5 s and x
                // magnitude 0.5, a remaining 0.25 s gives x = 0.25.
                Vector3 magnitude = (shakeMagnitudeLimit / shakeTimerLimit) * shakeTimer;
                shakeOffset.Set(Random.RandomFastFloat(magnitude.x) - (magnitude.x / 2), Random.RandomFastFloat(magnitude.y) - (magnitude.y / 2), Random.RandomFastFloat(magnitude.z) - (magnitude.z / 2));
                // Biases x and y by shakeAngle, scaled by the current magnitude; z keeps only the
                // random part.
                shakeOffset -= new Vector3(Mathf.Sin(shakeAngle) * magnitude.x, Mathf.Cos(shakeAngle) * magnitude.y, 0);
                shakeHoldTimer = shakeHold;
            }
            else
            {
                shakeHoldTimer -= Time.deltaTime;
            }

            // The countdown runs every frame, whether a new offset was picked or the old one is
            // being held.
            shakeTimer -= Time.deltaTime;
            return true;
        }
        return false;
    }
}
