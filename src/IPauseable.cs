/// <summary>
/// Interface called with doPause true or false to enter or leave pause.
/// </summary>
public interface IPauseable
{
	void OnPause(bool doPause);
}
