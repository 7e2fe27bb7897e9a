/*
 * Pairs a TrackPlayerInfo with a running time in one holder.
 */
using UnityEngine;

public sealed class TrackPlayerInfoEx
{
    public TrackPlayerInfo tpi;
    public float runningTime;
}
