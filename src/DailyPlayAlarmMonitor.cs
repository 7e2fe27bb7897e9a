/*
 * Added to ZALVATIANotificationManager by DailyPlayReadyNotificationTask to watch the daily play
 * alarm while the game runs (like JobAlarmMonitor for job alarms). Its polling is not written.
 */
using System;
using UnityEngine;

public sealed class DailyPlayAlarmMonitor : MonoBehaviour
{
}
