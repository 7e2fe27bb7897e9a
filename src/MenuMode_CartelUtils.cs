/*
 * Cartel management screen (mode cartelUtils). Registered by MenuController; its content is not written.
 */
using System;
using UnityEngine;

public sealed class MenuMode_CartelUtils : MenuMode
{
}
