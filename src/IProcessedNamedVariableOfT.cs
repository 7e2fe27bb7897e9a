/// <summary>
/// Typed interface that adds registering and removing value modifier delegates.
/// </summary>
public interface IProcessedNamedVariable<T> : IProcessedNamedVariable
{
	void RegisterModifier( NamedVariableModifier<T> modifier );
	void RemoveModifier( NamedVariableModifier<T> modifier );
}
