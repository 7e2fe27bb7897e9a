/// <summary>
/// Only named by ProjectGlobals' dummySafeboxes field, which keeps the type linked in.
/// </summary>
public class Safeboxes
{
}
