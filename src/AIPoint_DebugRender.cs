/*
 * Declares no fields or methods, so attaching it to a GameObject adds no behaviour of its own.
 */
using UnityEngine;

public class AIPoint_DebugRender : MonoBehaviour {
}
