/*
 * Produces a sine wobble: Timer advances by Speed × deltaTime × speedScale, and the result is
 * Amplitude × sin(Timer + WaveOffset).
 */
using UnityEngine;

[System.Serializable]
public sealed class WobbleWave
{
  public float Amplitude;

  public float Speed;

  public float WaveOffset;

  float Result;

  float Timer;

  public float Update(float speedScale=1)
  {
    Timer += Speed * Time.deltaTime *speedScale;

    Result = Mathf.Sin(Timer + WaveOffset) * Amplitude;

    return Result;
  }

  public void ResetTimer()
  {
    Timer = 0;
  }
}
