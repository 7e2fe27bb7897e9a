/*
 * PVP assign defenders screen (mode pvpAssignDefenders). Registered by MenuController; its content is not written.
 */
using System;
using UnityEngine;

public sealed class MenuMode_PVPAssignDefenders : MenuMode
{
}
