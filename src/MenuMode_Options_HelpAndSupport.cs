/*
 * Help and support options screen (mode optionsHelpAndSupport). Registered by MenuController; its content is not written.
 */
using System;
using UnityEngine;

public sealed class MenuMode_Options_HelpAndSupport : MenuMode
{
}
