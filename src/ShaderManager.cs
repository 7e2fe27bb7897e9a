using System;

/// <summary>
/// Sets the global shader level of detail and warms up the shaders.
/// </summary>
public class ShaderManager : MonoSingletonAuto<ShaderManager>
{
	public void SetGlobalMaximumLOD(int lod)
	{
		throw new NotImplementedException();
	}

	public void WarmupAllShaders()
	{
		throw new NotImplementedException();
	}
}
