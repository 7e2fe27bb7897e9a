/*
 * Holds the fonts of the menus.
 */
using UnityEngine;

public class UIFontContainer : MonoBehaviour
{
}
