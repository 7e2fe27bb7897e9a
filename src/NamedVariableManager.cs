using System.Collections.Generic;

/// <summary>
/// The registry of NamedVariables: each registers under its name when made and can be looked up
/// by that name.
/// </summary>
public class NamedVariableManager : MonoSingletonAuto<NamedVariableManager>
{
	private Dictionary<string, NamedVariableBase> variables = new Dictionary<string, NamedVariableBase>();

	public void Register<T>(NamedVariableType<T> variable)
	{
		variables[variable.Name] = variable;
	}

	public void DeRegister<T>(NamedVariableType<T> variable)
	{
		NamedVariableBase registered;
		if (variable.Name != null && variables.TryGetValue(variable.Name, out registered) && registered == variable)
		{
			variables.Remove(variable.Name);
		}
	}

	/// <summary>
	/// The variable registered under name, or null when there is none of type T.
	/// </summary>
	public NamedVariableType<T> Get<T>(string name)
	{
		NamedVariableBase variable;
		variables.TryGetValue(name, out variable);
		return variable as NamedVariableType<T>;
	}
}
