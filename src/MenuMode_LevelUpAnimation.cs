/*
 * Level-up screen (mode levelUpAnimation). Registered by MenuController; its content is not written.
 */
using System;
using UnityEngine;

public sealed class MenuMode_LevelUpAnimation : MenuMode
{
}
