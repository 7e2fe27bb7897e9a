/*
 * Builds UI element trees under a pixel-for-pixel root and checks layout after a frame: stacking,
 * collapsing, uniform grids, scrolling and input. Elements join their parent through AddChild, and
 * layout is read back from RenderOffset and RenderSize after PlayerLoop.RunFrame. Touches are
 * simulated with Input.SetTouches over two frames, and input only reaches controls when
 * UIManager.ProcessControlEvents is set.
 */
using UnityEngine;
using Xunit;

public class UiCoreTests : EngineReset
{
	// A root on the screen (1280 x 720) seen by an orthographic camera that shows it pixel for pixel.
	static UIRoot MakeRoot()
	{
		Camera camera = new GameObject("UICamera").AddComponent<Camera>();
		camera.orthographic = true;
		// An orthographic size of half the screen height makes one world unit one pixel
		// vertically.
		camera.orthographicSize = Screen.height * 0.5f;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		UIRoot root = new GameObject("UIRoot").AddComponent<UIRoot>();
		root.CameraUI = camera;
		return root;
	}

	/// <summary>
	/// Creates the element on a new GameObject and attaches it through AddChild, so it takes part
	/// in the parent's layout.
	/// </summary>
	static T Add<T>(UIElement parent, string name) where T : UIElement
	{
		T element = new GameObject(name).AddComponent<T>();
		parent.AddChild(element);
		return element;
	}

	[Fact]
	public void StackPanelStacksItsTextBlocksAndACollapsedOneTakesNoRoom()
	{
		UIRoot root = MakeRoot();
		UIStackPanel stack = Add<UIStackPanel>(root, "StackPanel");
		UIFontStyle style = ScriptableObject.CreateInstance<UIFontStyle>();
		UITextBlock first = Add<UITextBlock>(stack, "TextBlock: First");
		UITextBlock second = Add<UITextBlock>(stack, "TextBlock: Second");
		first.FontStyle = style;
		second.FontStyle = style;
		first.Text = "First";
		second.Text = "Second";
		second.Margin = new RectOffset(0, 0, 4, 0);

		PlayerLoop.RunFrame(0.1f);

		// The line height is the style's 32 definition units times ScaleAdjust. The top margin of
		// 4 is scaled by DefinitionScalar, so the second block starts at line + gap.
		float line = 32f * UIManager.ScaleAdjust;
		float gap = 4f * UIManager.DefinitionScalar;
		Assert.Equal(0f, first.RenderOffset.y, 3);
		Assert.Equal(line, first.RenderSize.height, 3);
		Assert.Equal(line + gap, second.RenderOffset.y, 3);
		Assert.Equal(Screen.width, second.RenderSize.width, 3);
		// Layout offsets grow downwards while world y grows upwards, so the lower block has the
		// smaller y.
		Assert.True(second.transform.position.y < first.transform.position.y);

		first.Visibility = UIElement.VisibilityType.Collapsed;
		PlayerLoop.RunFrame(0.1f);

		// A collapsed block has no height. The second block moves up to its margin alone, and the
		// stack needs only line + gap.
		Assert.Equal(0f, first.RenderSize.height, 3);
		Assert.Equal(gap, second.RenderOffset.y, 3);
		Assert.Equal(line + gap, stack.DesiredSize.height, 3);
	}

	[Fact]
	public void UniformGridPlacesItsCellsRowByRow()
	{
		UIRoot root = MakeRoot();
		UIUniformGrid grid = Add<UIUniformGrid>(root, "UniformGrid");
		// Two columns with three cells give two rows, so each cell is 1280/2 x 720/2 = 640 x 360.
		// Cell 2 opens the second row at (0, 360).
		grid.Columns = 2;
		UICanvas[] cells = { Add<UICanvas>(grid, "Cell 0"), Add<UICanvas>(grid, "Cell 1"), Add<UICanvas>(grid, "Cell 2") };

		PlayerLoop.RunFrame(0.1f);

		Assert.Equal(new Vector2(0f, 0f), cells[0].RenderOffset);
		Assert.Equal(new Vector2(640f, 0f), cells[1].RenderOffset);
		Assert.Equal(new Vector2(0f, 360f), cells[2].RenderOffset);
		Assert.Equal(640f, cells[2].RenderSize.width, 3);
		Assert.Equal(360f, cells[2].RenderSize.height, 3);

		// A grid with neither Rows nor Columns set sizes itself anew when children come.
		grid.Visibility = UIElement.VisibilityType.Collapsed;
		UIUniformGrid autoGrid = Add<UIUniformGrid>(root, "UniformGrid: Auto");
		Add<UICanvas>(autoGrid, "Cell 0");
		PlayerLoop.RunFrame(0.1f);
		// With four children the auto grid becomes 2 x 2, so the fourth cell lands at (640, 360).
		UICanvas[] later = { Add<UICanvas>(autoGrid, "Cell 1"), Add<UICanvas>(autoGrid, "Cell 2"), Add<UICanvas>(autoGrid, "Cell 3") };
		PlayerLoop.RunFrame(0.1f);

		Assert.Equal(new Vector2(640f, 360f), later[2].RenderOffset);
	}

	/// <summary>
	/// Began in one frame and Ended in the next; a release over a control is what fires its
	/// handler.
	/// </summary>
	static void Tap(Vector2 position)
	{
		Touch touch = new Touch();
		touch.position = position;
		touch.phase = TouchPhase.Began;
		Input.SetTouches(touch);
		PlayerLoop.RunFrame(0.1f);
		touch.phase = TouchPhase.Ended;
		Input.SetTouches(touch);
		PlayerLoop.RunFrame(0.1f);
	}

	[Fact]
	public void TouchOverAButtonFiresTheScreensHandlerAndNotWhenHidden()
	{
		UIManager.ProcessControlEvents = true;
		UIRoot root = MakeRoot();
		root.Activate();
		UICanvas canvas = Add<UICanvas>(root, "Canvas");
		UIButton button = Add<UIButton>(canvas, "Button: Play");
		button.HorizontalAlignment = UIElement.HorizontalAlignmentType.Left;
		button.VerticalAlignment = UIElement.VerticalAlignmentType.Top;
		button.Width = 100f;
		button.Height = 50f;
		// Anchored top-left with a 20-unit left and top margin, so the button covers 20..120
		// across and 20..70 down in definition units.
		button.Margin = new RectOffset(20, 0, 20, 0);
		int clicks = 0;
		XUIButton screenButton = new XUIButton();
		screenButton.Bind(button, x => clicks++);
		screenButton.InstallEventHandlers();
		PlayerLoop.RunFrame(0.1f);

		// The button's middle: (20 + 50, 20 + 25) definition units from the top-left corner.
		float scalar = UIManager.DefinitionScalar;
		// Touch y counts from the bottom of the screen, so the top-based 45 is subtracted from the
		// screen height.
		Vector2 middle = new Vector2(70f * scalar, Screen.height - 45f * scalar);
		Tap(middle);
		Assert.Equal(1, clicks);

		// A hidden button takes no touch: the click count stays at 1, and the root has no control
		// holding input.
		button.Visibility = UIElement.VisibilityType.Hidden;
		Tap(middle);
		Assert.Equal(1, clicks);
		Assert.Null(root.InputControl);
	}

	[Fact]
	public void BindGroupElementsBindsNamedChildrenToTheScreensFields()
	{
		UIButton button = new GameObject("Button: OK").AddComponent<UIButton>();
		UITextBlock text = Add<UITextBlock>(button, "TextBlock");
		UIBorder line = Add<UIBorder>(button, "Border: Line");
		Add<UIBorder>(button, "Border: Other");

		XUIButton screenButton = new XUIButton();
		// Bind finds children by name: "TextBlock" and "Border: Line" are bound, "Border: Other"
		// is ignored, and with no system-text child that getter returns null.
		screenButton.Bind(button, null);

		Assert.Same(text, screenButton.GetUITextBlock());
		Assert.Same(line, screenButton.GetUIBorderLine());
		Assert.Null(screenButton.GetUISystemText());
	}

	[Fact]
	public void ModalRootTakesTheTouchFromTheRootsBelowUntilDeactivated()
	{
		UIManager.ProcessControlEvents = true;
		UIRoot screen = MakeRoot();
		screen.Activate();
		int screenClicks = 0;
		UIButton screenButton = Add<UIButton>(screen, "Button: Screen");
		screenButton.onReleaseEvent += x => screenClicks++;
		UIRoot dialog = new GameObject("UIRoot:Dialog").AddComponent<UIRoot>();
		dialog.CameraUI = screen.CameraUI;
		// A modal root above the screen's root (ZIndex 10) takes every touch, even where it has no
		// control.
		dialog.Modal = true;
		dialog.ZIndex = 10;
		dialog.Activate(true);
		PlayerLoop.RunFrame(0.1f);

		Assert.True(UIRoot.IsModalActive());
		Tap(new Vector2(100f, 100f));
		Assert.Equal(0, screenClicks);

		// Deactivation clears the modal state at once, but the GameObject stays active until the
		// next frame.
		dialog.Deactivate(true, false);
		Assert.False(UIRoot.IsModalActive());
		Assert.True(dialog.gameObject.activeSelf);
		PlayerLoop.RunFrame(0.1f);
		Assert.False(dialog.gameObject.activeSelf);
		Tap(new Vector2(100f, 100f));
		Assert.Equal(1, screenClicks);
	}

	[Fact]
	public void ScrollViewerMovesItsContentTowardsTheTargetOverFrames()
	{
		UIRoot root = MakeRoot();
		UIScrollViewer viewer = Add<UIScrollViewer>(root, "ScrollViewer");
		viewer.HorizontalScrollBarVisibility = UIScrollViewer.ScrollBarVisibilityType.Auto;
		UICanvas content = Add<UICanvas>(viewer, "Content");
		content.Width = 2000f;
		PlayerLoop.RunFrame(0.1f);

		viewer.SetTargetPosition(new Vector3(400f, 0f, 0f));
		PlayerLoop.RunFrame(0.05f);
		// The first 0.05 s step covers half the distance to the 400 target: 200.
		Assert.Equal(200f, viewer.ScrollPosition.x, 3);
		for (int i = 0; i < 40; i++)
		{
			PlayerLoop.RunFrame(0.05f);
		}
		Assert.Equal(400f, viewer.ScrollPosition.x, 3);
		// Content moves opposite to the scroll position: scrolled 400 right, it sits at -400.
		Assert.Equal(-400f, content.RenderOffset.x, 3);

		// With true, the next frame jumps straight to the target instead of easing towards it.
		viewer.SetTargetPosition(new Vector3(100f, 0f, 0f), true);
		PlayerLoop.RunFrame(0.05f);
		Assert.Equal(-100f, content.RenderOffset.x, 3);
	}
}
