/*
 * Gacha screen (mode gacha). Registered by MenuController; its content is not written.
 */
using System;
using UnityEngine;

public sealed class MenuMode_Gacha : MenuMode
{
}
