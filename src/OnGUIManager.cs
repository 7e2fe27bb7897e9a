/// <summary>
/// The OnGUI manager, created with the other managers at start.
/// </summary>
public class OnGUIManager : MonoSingletonAuto<OnGUIManager>
{
}
