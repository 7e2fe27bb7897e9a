/*
 * Holds the shared materials of the menus.
 */
using UnityEngine;

public class UIMaterialContainer : MonoBehaviour
{
}
