using UnityEngine;

/// <summary>Each test class derives from this, so every test starts from an empty engine.</summary>
public abstract class EngineReset
{
	protected EngineReset()
	{
		// the tutorial's mode, step and arrow are the game's statics: the last test's dialog is closed while it still stands
		TutorialDialog.ForceCloseTutorialDialog();
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.None;
		UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
		TutorialDialog.doneCollectDayZero = false;
		PlayerLoop.Reset();
		// the assets that an earlier test loaded, from its own resources folder
		((System.Collections.IDictionary)typeof(AssetManager).GetField("assets", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
		// an earlier test's Application.Quit leaves the auto singletons refusing to be made again
		MenuFixture.ClearQuit();
	}
}
