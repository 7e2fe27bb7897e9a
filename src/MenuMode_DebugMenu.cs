/*
 * Debug menu screen (mode debug). Registered by MenuController; its content is not written.
 */
using System;
using UnityEngine;

public sealed class MenuMode_DebugMenu : MenuMode
{
}
