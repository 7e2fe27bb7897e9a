/*
 * Drives level-scene behaviour one frame at a time with PlayerLoop.RunFrame. MakeLevel builds a
 * level root with cover points, each holding an action scene of two elements and a completion
 * count, and BootToPlaying takes that level into the playing mode with its first cover point
 * active. The level tests check loading without a level to load, scene completion moving the
 * active cover point on, and pausing through Escape or the pause button. The other tests build
 * their own objects and check trigger links, a looping path follower, HUD positioners, text fade,
 * the cash counter, a timeline HUD and a cover point copying the main camera.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelFlowTests : EngineReset
{
	// What a level scene holds: the LevelController with its ActionController, and cover points
	// in hierarchy order, each with an action scene that counts its elements.
	static LevelController MakeLevel(out CoverPoint[] covers, params int[] completionsRequired)
	{
		// Static meta constants are replaced with a new default instance before any level
		// controller is created.
		MetaConstsManager.metaConsts = new MetaConsts();
		new GameObject("HUDManager").AddComponent<HUDManager>();
		GameObject level = new GameObject("Level");
		// There is one cover point per completion count; MakeLevel(out covers, 2, 1) gives two
		// covers whose scenes need two completions and one completion.
		covers = new CoverPoint[completionsRequired.Length];
		for (int i = 0; i < covers.Length; i++)
		{
			GameObject cover = new GameObject("CoverPoint" + i);
			// Cover points are parented to the level in creation order, so covers[i] is also the
			// i-th child in hierarchy order.
			cover.transform.parent = level.transform;
			covers[i] = cover.AddComponent<CoverPoint>();
			GameObject scene = new GameObject("ActionScene" + i);
			scene.transform.parent = cover.transform;
			scene.AddComponent<ActionSceneCounter>().numCompletionsRequired = completionsRequired[i];
			covers[i].actionScene = scene;
			// Each action scene gets exactly two ActionElement children, which Element reaches by
			// index.
			for (int e = 0; e < 2; e++)
			{
				GameObject spawn = new GameObject("EnemySpawn" + e);
				spawn.transform.parent = scene.transform;
				spawn.AddComponent<ActionElement>();
			}
		}
		// Both controllers are added only after every child exists, and the LevelController is
		// returned so tests can start coroutines on it.
		level.AddComponent<ActionController>();
		return level.AddComponent<LevelController>();
	}

	// Boot and the end of loading as LevelModeLoading leaves them: the action content built, the
	// children on, playing; the player's LevelStart activates the first cover point.
	static void BootToPlaying(LevelController level)
	{
		// Two 0.1 s frames let the level boot before the action content is built; the loading test
		// shows that after such frames the children stay off and the level is not playing.
		PlayerLoop.RunFrame(0.1f);
		PlayerLoop.RunFrame(0.1f);
		// CreateLevel runs as a coroutine on the LevelController and gets one more frame to
		// advance before the children are switched on.
		level.StartCoroutine(ActionController.Instance.CreateLevel());
		PlayerLoop.RunFrame(0.1f);
		LevelController.EnableChildren(true);
		// Playing is set directly, because the loading test shows the level does not reach this
		// mode by itself when there is no level to load.
		LevelController.SetMode(LevelController.Mode.playing);
		CoverPointManager cpm = CoverPointManager.Instance;
		// The next test confirms that the initial cover point is covers[0], the first in hierarchy
		// order.
		cpm.ActivateCoverPoint(cpm.InitialCoverPoint());
	}

	static GameObject Element(CoverPoint cover, int index)
	{
		// index is the child position inside the cover's action scene, which is 0 or 1 for scenes
		// that MakeLevel builds.
		return cover.actionScene.transform.GetChild(index).gameObject;
	}

	[Fact]
	public void LevelBootsWithItsChildrenOffAndWaitsInLoadingWithoutASceneGroup()
	{
		// With nothing to load, the level must stay out of both playing and exiting through three
		// frames.
		GameFlowController.LevelToLoad = null;
		CoverPoint[] covers;
		LevelController level = MakeLevel(out covers, 1, 1);

		// After one frame the level is running, but its cover points are still inactive.
		PlayerLoop.RunFrame(0.1f);
		Assert.False(covers[0].gameObject.activeSelf);
		Assert.True(LevelController.LevelRunning);
		Assert.False(LevelController.IsLevelPlaying());

		PlayerLoop.RunFrame(0.1f);
		PlayerLoop.RunFrame(0.1f);
		Assert.False(LevelController.IsLevelPlaying());
		Assert.False(LevelController.IsLevelExiting());
		Assert.False(covers[1].gameObject.activeSelf);
	}

	[Fact]
	public void ActionElementsCompleteTheirSceneAndThePlayersMoveToTheNextCoverPoint()
	{
		CoverPoint[] covers;
		// Cover 0 needs two completions, so a single element completing must leave its scene
		// unfinished.
		LevelController level = MakeLevel(out covers, 2, 1);
		// The ActionController singleton is valid as soon as the component is added, before any
		// frame runs.
		Assert.True(MonoSingleton<ActionController>.ValidInstance());
		BootToPlaying(level);
		CoverPointManager cpm = CoverPointManager.Instance;

		Assert.Same(covers[0], MissionManager.ActiveCoverPoint);
		Assert.True(covers[0].actionScene.activeSelf);
		Assert.False(covers[1].actionScene.activeSelf);

		// One of two completions, and an object that is no action element: the scene goes on.
		ActionElement.OnElementComplete(Element(covers[0], 0));
		ActionElement.OnElementComplete(new GameObject("NotAnElement"));
		PlayerLoop.RunFrame(0.1f);
		Assert.False(covers[0].actionScene.GetComponent<ActionSceneCounter>().Complete);
		Assert.False(cpm.SelectingNextCoverPoint());

		ActionElement.OnElementComplete(Element(covers[0], 1));
		PlayerLoop.RunFrame(0.1f);
		// Cover selection starts in the frame after the last element completes, and one more frame
		// finishes the move to covers[1].
		Assert.True(cpm.SelectingNextCoverPoint());
		PlayerLoop.RunFrame(0.1f);
		Assert.False(cpm.SelectingNextCoverPoint());
		Assert.Same(covers[1], MissionManager.ActiveCoverPoint);
		Assert.True(covers[1].actionScene.activeSelf);

		// A boss element completes its scene at once.
		ActionElement.OnBossElementComplete(Element(covers[1], 0));
		Assert.True(covers[1].actionScene.GetComponent<ActionSceneCounter>().Complete);
	}

	[Fact]
	public void EscapeOrThePauseButtonPausesOnlyWhileTheButtonShows()
	{
		CoverPoint[] covers;
		LevelController level = MakeLevel(out covers, 1);
		// HUD_Pause is the element that pausing shows and unpausing hides, as isShowing checks
		// further down.
		new GameObject("HUD_Pause").AddComponent<HUD_ElementBase>();
		// The pause button as its prefab holds it: a touch area that the HUD camera sees.
		GameObject pauseButton = new GameObject("HUD_PauseButton");
		pauseButton.AddComponent<HUD_3DPauseButton>();
		GameObject area = new GameObject("Button");
		area.transform.parent = pauseButton.transform;
		area.transform.position = new Vector3(0, 0, 10);
		Mesh quad = new Mesh();
		// Only two corner vertices are set, which gives the mesh bounds of 2 by 2 units around the
		// area placed 10 units ahead.
		quad.vertices = new Vector3[] { new Vector3(-1, -1, 0), new Vector3(1, 1, 0) };
		area.AddComponent<MeshFilter>().mesh = quad;
		area.AddComponent<MeshRenderer>();
		area.AddComponent<HUD_PressHandlingSimple>().pressExtentsObject = area;
		new GameObject("3DHUDCamera").AddComponent<Camera>();
		HUDManager.AddHUDElement(pauseButton);
		BootToPlaying(level);
		PauseManager pause = MonoSingletonAuto<PauseManager>.Instance;

		// Escape is ignored before ShowPauseButton(true), so the game stays unpaused.
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.RunFrame(0.1f);
		Input.ReleaseKey(KeyCode.Escape);
		PlayerLoop.RunFrame(0.1f);
		Assert.False(pause.GamePaused);

		// Once the button shows, a press and release of Escape over two frames pauses the game and
		// shows HUD_Pause.
		LevelController.ShowPauseButton(true);
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.RunFrame(0.1f);
		Input.ReleaseKey(KeyCode.Escape);
		PlayerLoop.RunFrame(0.1f);
		Assert.True(pause.GamePaused);
		Assert.True(HUDManager.isShowing("HUD_Pause"));

		LevelController.UnpauseGame();
		PlayerLoop.RunFrame(0.1f);
		Assert.False(pause.GamePaused);
		Assert.False(HUDManager.isShowing("HUD_Pause"));

		// A touch at the screen centre lines up with the button area 10 units along the axis, and
		// after two frames it pauses the game again.
		Input.SetMousePosition(new Vector3(Screen.width / 2, Screen.height / 2, 0));
		Input.PressMouseButton(0);
		PlayerLoop.RunFrame(0.1f);
		PlayerLoop.RunFrame(0.1f);
		Assert.True(pause.GamePaused);
	}

	[Fact]
	public void AnInteractionFiresTheTriggerShapeThatHoldsIt()
	{
		GameObject door = new GameObject("Door");
		// The door starts inactive, so only the link's ActivateGameObject call can turn it on.
		door.SetActive(false);
		GameObject shape = new GameObject("DoorTrigger");
		shape.transform.position = new Vector3(10, 0, 0);
		shape.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		TriggerLinks links = shape.AddComponent<TriggerLinks>();
		shape.AddComponent<TriggerShape>();
		TriggerLink link = new TriggerLink();
		link.triggerEvent = "OnShapeEnter";
		link.targetComponent = door.transform;
		link.targetFunction = "ActivateGameObject";
		links.links.Add(link);
		// One frame runs before any interaction; the 2-unit box at x = 10 spans x from 9 to 11.
		PlayerLoop.RunFrame(0.1f);

		// The origin lies outside the box, so nothing fires and the call returns false; x = 10.5
		// lies inside, so it returns true and activates the door.
		Assert.False(InteractManager.Instance.ProcessInteractMessage(new Vector3(0, 0, 0)));
		Assert.False(door.activeSelf);
		Assert.True(InteractManager.Instance.ProcessInteractMessage(new Vector3(10.5f, 0, 0)));
		Assert.True(door.activeSelf);
	}

	[Fact]
	public void ACounterAtItsMaximumHasTheNewValueForTheLinksThatItFires()
	{
		// A counter whose maximum steps it back down.
		GameObject go = new GameObject("Counter");
		TriggerLinks links = go.AddComponent<TriggerLinks>();
		TriggerCounter counter = go.AddComponent<TriggerCounter>();
		// Starting one below maximum, a single Increment reaches the maximum and fires OnMaximum.
		counter.value = counter.maximum - 1;
		links.links.Add(new TriggerLink { triggerEvent = "OnMaximum", targetComponent = go.transform, targetFunction = "Decrement" });

		// The linked Decrement acts on the incremented value, so with maximum M the value goes
		// from M-1 to M and back to M-1.
		counter.Increment();
		Assert.Equal(counter.maximum - 1, counter.GetValue());
	}

	[Fact]
	public void APathFollowerFliesFromNodeToNodeAndLoops()
	{
		GameObject[] nodes = new GameObject[3];
		Vector3[] places = { new Vector3(0, 0, 0), new Vector3(0, 0, 20), new Vector3(20, 0, 20) };
		GameObject bird = new GameObject("Bird");
		bird.SetActive(false);
		ObjectPathFollower follower = bird.AddComponent<ObjectPathFollower>();
		for (int i = 0; i < 3; i++)
		{
			nodes[i] = new GameObject("PathNode" + i);
			nodes[i].transform.position = places[i];
			follower.PathList.Add(nodes[i].transform);
		}
		// All settings are applied while the bird is inactive, so activating it starts the
		// follower with them, and with random start off it begins from node 0.
		follower.startAtRandomNode = false;
		follower.turnRate = 3600.0f;
		follower.velocityLerp = 1.0f;
		follower.pathNodeProximity = 1.0f;
		bird.SetActive(true);

		List<int> reached = new List<int>();
		// The loop runs at most 400 frames of 0.05 s, which is 20 s, and stops once four node
		// visits are recorded.
		for (int frame = 0; frame < 400 && reached.Count < 4; frame++)
		{
			PlayerLoop.RunFrame(0.05f);
			for (int i = 0; i < 3; i++)
			{
				bool near = Vector3.Distance(bird.transform.position, places[i]) < 1.5f;
				// A node is recorded only when it differs from the last one recorded, so lingering
				// near a node over several frames adds it once; the sequence 0, 1, 2, 0 shows the
				// path returning to its first node.
				if (near && (reached.Count == 0 || reached[reached.Count - 1] != i))
				{
					reached.Add(i);
				}
			}
		}
		// GetRange is capped at the list's count, so fewer than four visits fail the comparison
		// instead of throwing.
		Assert.Equal(new[] { 0, 1, 2, 0 }, reached.GetRange(0, System.Math.Min(4, reached.Count)));
	}

	[Fact]
	public void HudPositionersPlaceElementsOnTheScreen()
	{
		GameObject card = new GameObject("HUD_SkillActive");
		HUD_3DHUDPositioner positioner = card.AddComponent<HUD_3DHUDPositioner>();
		positioner.layouts = new HUDPositionSettings[] { new HUDPositionSettings(), new HUDPositionSettings() };
		positioner.layouts[1].normalisedPositionX = 1.0f;
		positioner.layouts[1].normalisedPositionY = 0.25f;
		// Layout 1 is expected at ((1.0-0.5)·width, (0.25-0.5)·height), so both offsets match the
		// normalised value minus 0.5, times the screen size.
		positioner.InitialiseLayout(1);
		Assert.Equal(new Vector3(0.5f * Screen.width, -0.25f * Screen.height, 0), card.transform.localPosition);
		// An index beyond the two layouts leaves the position where layout 1 put it.
		positioner.InitialiseLayout(5);
		Assert.Equal(new Vector3(0.5f * Screen.width, -0.25f * Screen.height, 0), card.transform.localPosition);

		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		Camera camera = cam.AddComponent<Camera>();
		GameObject bar = new GameObject("EnemyHealthBar");
		HUD_3DHUDWorldPositioner world = bar.AddComponent<HUD_3DHUDWorldPositioner>();
		world.screenPosAdjust = new Vector3(0, 10, 0);
		Vector3 target = new Vector3(1, 2, 10);
		// The bar's local position must equal the target's screen point minus half the screen,
		// plus the 10-pixel Y adjustment, to three decimals.
		world.SetWorldTargetPositionAndUpdate(target, true);
		Vector3 screen = camera.WorldToScreenPoint(target);
		Assert.Equal(screen.x - 0.5f * Screen.width, bar.transform.localPosition.x, 3);
		Assert.Equal(screen.y - 0.5f * Screen.height + 10, bar.transform.localPosition.y, 3);
	}

	[Fact]
	public void AlphaTextFadeDecaysAndKeepsItsAlphaWhenRecoloured()
	{
		HUD_AlphaTextFade fade = new GameObject("Text:Score").AddComponent<HUD_AlphaTextFade>();
		fade.LetterFade.a = 1.0f;
		fade.AlphaDecay = 2.0f;
		// With a decay of 2 per second, 0.25 s takes the alpha from 1 down to 0.5.
		PlayerLoop.RunFrame(0.25f);
		Assert.Equal(0.5f, fade.LetterFade.a, 3);
		// Recolouring replaces the RGB values but keeps the current alpha of 0.5.
		fade.SetTextColor(Color.red);
		Assert.Equal(new Color(1, 0, 0, 0.5f), fade.LetterFade);
		// The two 0.5 s frames would remove 2 from an alpha of 0.5, and the alpha ends at exactly
		// 0 instead of going negative.
		PlayerLoop.RunFrame(0.5f);
		PlayerLoop.RunFrame(0.5f);
		Assert.Equal(0.0f, fade.LetterFade.a);
	}

	[Fact]
	public void TheCashCounterCountsToItsTargetBothWays()
	{
		HUD_3DCashAmount cash = new GameObject("HUD_CashAmount").AddComponent<HUD_3DCashAmount>();
		GameObject text = new GameObject("Text:Cash");
		text.transform.parent = cash.transform;
		TextMesh mesh = text.AddComponent<TextMesh>();
		text.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		// Passing true sets $0 at once; the later calls without it count towards their target over
		// frames.
		cash.SetCash(0, true);
		cash.Show(true);
		Assert.Equal("$0", mesh.text);

		cash.SetCash(40);
		PlayerLoop.RunFrame(0.1f);
		// Counting from 0 towards 40, the first 0.1 s frame shows $2.
		Assert.Equal("$2", mesh.text);
		for (int i = 0; i < 60; i++)
		{
			PlayerLoop.RunFrame(0.1f);
		}
		Assert.Equal("$40", mesh.text);

		// Counting down from 40 to 30 also ends exactly on the target within 60 frames.
		cash.SetCash(30);
		for (int i = 0; i < 60; i++)
		{
			PlayerLoop.RunFrame(0.1f);
		}
		Assert.Equal("$30", mesh.text);
	}

	[Fact]
	public void TimelineHudShowsAfterItsDelayAndStops()
	{
		HUD_TimelineController hud = new GameObject("HUD_EnemyTarget").AddComponent<HUD_TimelineController>();
		hud.delayCount = 0.3f;
		hud.afterDelayShow = true;
		// With a 0.3 s delay, 0.2 s is not enough, while 0.4 s in total is, so the HUD shows only
		// after the second frame.
		PlayerLoop.RunFrame(0.2f);
		Assert.False(hud.IsShowing);
		PlayerLoop.RunFrame(0.2f);
		Assert.True(hud.IsShowing);
		// StopHUD hides the HUD at once, without another frame.
		hud.StopHUD();
		Assert.False(hud.IsShowing);
	}

	[Fact]
	public void ACoverPointTakesTheMainCameraAsItsEndCamera()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		Camera main = cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(3, 4, 5);
		main.fieldOfView = 33.0f;
		CoverPoint cover = new GameObject("CoverPoint").AddComponent<CoverPoint>();
		CameraTrigger trigger = cover.gameObject.AddComponent<CameraTrigger>();
		Camera end = new GameObject("CoverCam").AddComponent<Camera>();
		end.enabled = false;
		trigger.moveToCoverPointInfo = new MoveToCoverPointInfo();
		trigger.moveToCoverPointInfo.endCamera = end;
		GameObject place = new GameObject("PlayerCover");
		place.transform.parent = cover.transform;
		place.AddComponent<CoverPointPositioner>();

		// The end camera takes the main camera's position and field of view, and the PlayerCover
		// child holding the CoverPointPositioner becomes the main player cover.
		cover.UpdateCoverPointCameraToMainCamera();
		Assert.Equal(new Vector3(3, 4, 5), end.transform.position);
		Assert.Equal(33.0f, end.fieldOfView);
		Assert.Same(place, cover.GetMainPlayerCover());
	}
}
