/*
 * Holds an audio effect name; its Start and Update do nothing.
 */
using UnityEngine;

public sealed class VFX_Audio : MonoBehaviour
{
	public string audioVFXSpawnEffect = string.Empty;

	void Start() {}

	// Update is called once per frame
	void Update () {}
}
