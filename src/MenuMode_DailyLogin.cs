/*
 * Daily login rewards screen (mode dailyLogin). Registered by MenuController; its content is not written.
 */
using System;
using UnityEngine;

public sealed class MenuMode_DailyLogin : MenuMode
{
}
