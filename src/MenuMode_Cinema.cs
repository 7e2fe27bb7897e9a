/*
 * Cinema screen (mode cinema). Registered by MenuController; its content is not written.
 */
using System;
using UnityEngine;

public sealed class MenuMode_Cinema : MenuMode
{
}
