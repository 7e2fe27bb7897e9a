/// <summary>
/// The lights manager, created with the other managers at start.
/// </summary>
public class LightManager : MonoSingletonAuto<LightManager>
{
}
