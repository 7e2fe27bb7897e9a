/// <summary>
/// Interface exposing a running coroutine count and its CoroutineManager.
/// </summary>
public interface ICoroutineManager
{
    int RunningCoroutines();

    CoroutineManager GetCoroutineManager();
}
