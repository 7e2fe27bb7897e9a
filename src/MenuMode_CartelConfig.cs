/*
 * Create or edit a cartel (mode cartelConfig). Registered by MenuController; its content is not written.
 */
using System;
using UnityEngine;

public sealed class MenuMode_CartelConfig : MenuMode
{
}
