/*
 * Social options screen (mode optionsSocial). Registered by MenuController; its content is not written.
 */
using System;
using UnityEngine;

public sealed class MenuMode_Options_Social : MenuMode
{
}
