/// <summary>
/// Holds per-scene transition flags; defaultTransitionZIndex starts at 200.
/// </summary>
public class MenuSceneRoot : SceneRoot
{
	public bool processTransitions;

	public bool processDefaultTransition;

	public bool defaultTransitionFadeTopStrip;

	public int defaultTransitionZIndex = 200;
}
