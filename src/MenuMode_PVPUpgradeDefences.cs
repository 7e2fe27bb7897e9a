/*
 * PVP upgrade defences screen (mode pvpUpgradeDefences). Registered by MenuController; its content is not written.
 */
using System;
using UnityEngine;

public sealed class MenuMode_PVPUpgradeDefences : MenuMode
{
}
