using UnityEngine;

/// <summary>
/// The vertex-blast post effect on the main camera; customTime is the time into the blast.
/// </summary>
public class CameraVertexPostProcess : MonoBehaviour
{
	public float customTime;
}
