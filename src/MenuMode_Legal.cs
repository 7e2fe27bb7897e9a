/*
 * Legal screen (mode legal). Registered by MenuController; its content is not written.
 */
using System;
using UnityEngine;

public sealed class MenuMode_Legal : MenuMode
{
}
