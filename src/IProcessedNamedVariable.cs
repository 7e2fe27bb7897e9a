/// <summary>
/// Non-generic base that lets a modifier be removed by delegate without knowing T.
/// </summary>
public interface IProcessedNamedVariable
{
	void TryRemoveModifier( System.Delegate target );
}
