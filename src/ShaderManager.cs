using System;
using UnityEngine;

/// <summary>
/// Sets the global shader level of detail and warms up the shaders.
/// </summary>
public class ShaderManager : MonoSingletonAuto<ShaderManager>
{
	public void SetGlobalMaximumLOD(int lod)
	{
		Shader.globalMaximumLOD = lod;
	}

	public void WarmupAllShaders()
	{
		Shader.WarmupAllShaders();
	}
}
