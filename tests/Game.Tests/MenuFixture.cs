using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the menu scene would hold, made minimal for the menu tests: the menu object with its
/// MenuController, MenuControllerScenes and one SceneGroup per menu group, the start object,
/// the UI, skybox and map cameras beside it, and scene roots with named elements that the screens look up.
/// </summary>
public static class MenuFixture
{
	public const float Frame = 1.0f / 30.0f;

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerLoop.RunFrame(Frame);
		}
	}

	/// <summary>
	/// Makes the menu with one SceneGroup per group id (each holding the scenes given after it, as
	/// "Main:MenuScene_Main,MenuScene_Map") and runs the first frame, so MenuController.Start
	/// registers the modes and enters boot.
	/// </summary>
	public static MenuController Start(params string[] groups)
	{
		return StartBoot(true, groups);
	}

	// Stops the boot mode's loading in the first frame's Update, before it asks the server anything.
	sealed class BootStopper : MonoBehaviour
	{
		void Update()
		{
			MenuController.Instance.GetCoroutineManager().StopAllCoroutines();
			Destroy(this);
		}
	}

	/// <summary>As Start, leaving the boot mode's loading running unless stopBoot.</summary>
	public static MenuController StartBoot(params string[] groups)
	{
		return StartBoot(false, groups);
	}

	static MenuController StartBoot(bool stopBoot, string[] groups)
	{
		if (MetaConstsManager.metaConsts == null)
		{
			MetaConstsManager.metaConsts = new MetaConsts();
		}
		GameObject parent = new GameObject("Menu");
		new GameObject("Main UI Camera", typeof(Camera)).transform.parent = parent.transform;
		new GameObject("SkyboxCamera", typeof(Camera)).transform.parent = parent.transform;
		new GameObject("MapCameraUI3D", typeof(Camera)).transform.parent = parent.transform;
		GameObject flow = new GameObject("GameFlowController");
		flow.SetActive(false);
		flow.transform.parent = parent.transform;
		flow.AddComponent<GameFlowController>();
		new GameObject("NGUIInputManager", typeof(NGUIInputManager)).transform.parent = parent.transform;
		GameObject menu = new GameObject("MenuController");
		menu.SetActive(false);
		menu.transform.parent = parent.transform;
		menu.AddComponent<MenuControllerScenes>();
		foreach (string group in groups)
		{
			string[] parts = group.Split(':');
			GameObject groupObject = new GameObject(parts[0] + " Group", typeof(SceneGroup));
			groupObject.transform.parent = menu.transform;
			groupObject.GetComponent<SceneGroup>().groupID = parts[0];
			groupObject.GetComponent<SceneGroup>().CreateSceneList(parts.Length > 1 ? parts[1].Split(',') : new string[0]);
		}
		MenuController controller = menu.AddComponent<MenuController>();
		if (stopBoot)
		{
			parent.AddComponent<BootStopper>();
		}
		menu.SetActive(true);
		PlayerLoop.RunFrame(Frame);
		return controller;
	}

	/// <summary>Loads a group's scenes and registers their modes, as boot does.</summary>
	public static void LoadGroup(string groupID)
	{
		MenuController.Instance.StartCoroutine(MenuController.Instance.LoadScenesAndModes(groupID));
		Frames(12);
	}

	/// <summary>
	/// The overlays scene with the common elements that BindCommonUIElements looks up (a plain
	/// top strip), loaded as the group "Common" and bound.
	/// </summary>
	public static GameObject Overlays(System.Action<GameObject> fill = null)
	{
		GameObject root = OverlaysScene(fill);
		LoadGroup("Common");
		MenuController.BindCommonUIElements();
		MenuController.HideCommonUIElements();
		return root;
	}

	/// <summary>The overlays scene's root with its common elements, and what fill adds under "UI:Overlays".</summary>
	public static GameObject OverlaysScene(System.Action<GameObject> fill = null)
	{
		GameObject root = Root("MenuScene_Overlays");
		GameObject overlays = Add(root, "UI:Overlays");
		Build(overlays, "UIRoot:Dialog", "UIRoot:Wait", "UIRoot:TopStrip", "UIRoot:BottomStrip/Grid: Ribbon", "UIRoot:TutorialDialog", "UIRoot:ToolTip", "Image:Fader");
		if (fill != null)
		{
			fill(overlays);
		}
		return root;
	}

	/// <summary>The overlays' tutorial dialog with the parts it binds.</summary>
	public static TutorialDialog TutorialDialog(GameObject overlays)
	{
		GameObject root = Find<UIRoot>(overlays, "UIRoot:TutorialDialog").gameObject;
		Build(root, "Grid:Root", "TextBlock: Prompt", "Grid: Button", "Grid:Input/TextBlock: Desc", "Grid:Input/Button: Action",
			"Grid:Input/Button: Text/SystemText", "Grid:Input/TextBlock", "Button:Dialog", "FullScreenButton", "Button:Yes/TextBlock", "Button:No/TextBlock",
			"Grid:SpeechButtons");
		Add<ZALVATIA.TimelineController>(root, "Timeline Controller");
		return root.AddComponent<TutorialDialog>();
	}

	/// <summary>The overlays' bottom strip with its tabs and their notification icons.</summary>
	public static void BottomStrip(GameObject overlays)
	{
		GameObject ribbon = Find<UIRoot>(overlays, "UIRoot:BottomStrip").gameObject;
		Add<UIScrollViewer>(ribbon, "ScrollViewer");
		string[] tabs = { "Cartel", "Gacha", "Home", "Job List", "Options", "Profile", "Wardrobe", "Weapons", "Invite", "CardCollection", "VIP", "Leaderboards" };
		for (int i = 0; i < tabs.Length; i++)
		{
			Build(ribbon, "Button: " + tabs[i] + "/Border: Line", "Grid: NIcon " + i + "/TextBlock", "Grid: NIcon " + i + "/Border: Left", "Grid: NIcon " + i + "/Border: Right");
		}
		ribbon.AddComponent<ModalBottomStripDialog>();
	}

	/// <summary>The overlays' message dialog with the parts it binds.</summary>
	public static ModalDialog MessageDialog(GameObject overlays)
	{
		GameObject root = Find<UIRoot>(overlays, "UIRoot:Dialog").gameObject;
		Build(root, "TextBlock:Title", "TextBlock:Prompt", "Image: Banner", "Grid: Card/Card 1/Button: Card", "Grid: CashForGold/TextBlock: CashForGold Value",
			"Button: Close", "Button: Text/TextBlock", "Button: AlternateText/TextBlock", "Button: Soft Currency/TextBlock", "Button: Hard Currency/TextBlock");
		return root.AddComponent<ModalDialog>();
	}

	/// <summary>
	/// The first scene's DebugGlobal, which Core.Init reads when it first runs; Core.Init runs once
	/// a process, so it is made to run again, as at the program's start.
	/// </summary>
	public static void FirstSceneDebugGlobal()
	{
		typeof(Core).GetField("coreInitialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		new GameObject("DebugGlobal", typeof(DebugGlobal));
	}

	/// <summary>
	/// A copy of the game's resources with a blank prefab at each prefabPath that the given data files name, made the
	/// engine's resources folder (UNITY_RESOURCES_PATH); the caller lets it go with DropResources.
	/// </summary>
	public static string ResourcesWithPrefabs(params string[] dataFiles)
	{
		string data = GameServer.Server.FindDataFolder();
		string resources = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Resources-" + System.Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(resources);
		foreach (string file in System.IO.Directory.GetFiles(System.IO.Path.Combine(data, "Resources")))
		{
			System.IO.File.Copy(file, System.IO.Path.Combine(resources, System.IO.Path.GetFileName(file)));
		}
		foreach (string dataFile in dataFiles)
		{
			foreach (System.Text.RegularExpressions.Match prefab in System.Text.RegularExpressions.Regex.Matches(System.IO.File.ReadAllText(System.IO.Path.Combine(data, dataFile)), "\"prefabPath\": \"([^\"]+)\""))
			{
				AddBlankPrefab(resources, prefab.Groups[1].Value);
			}
		}
		System.Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", resources);
		return resources;
	}

	/// <summary>A blank prefab at the resource path, where the game's art would be.</summary>
	public static void AddBlankPrefab(string resources, string prefabPath)
	{
		string path = System.IO.Path.Combine(resources, prefabPath + ".prefab");
		System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
		System.IO.File.WriteAllText(path, string.Empty);
	}

	/// <summary>Clears the engine's resources setting and deletes the copy that ResourcesWithPrefabs made, if any.</summary>
	public static void DropResources(string resources)
	{
		System.Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
		if (resources != null)
		{
			System.IO.Directory.Delete(resources, true);
		}
	}

	/// <summary>A scene's root object, named as the scene, as loading it would make.</summary>
	public static GameObject Root(string scene)
	{
		return new GameObject(scene);
	}

	/// <summary>A child named as the code looks it up, with the component it binds.</summary>
	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.AddComponent<T>();
	}

	/// <summary>
	/// Makes each path of named children ("Grid: Card/Card 1") under parent, reusing those that
	/// exist; a name's prefix gives its element type (Button, TextBlock, SystemText, Image, Grid,
	/// Border, UIRoot, WrapPanel, StackPanel, FullScreenButton), any other name is a plain object.
	/// </summary>
	public static void Build(GameObject parent, params string[] paths)
	{
		foreach (string path in paths)
		{
			GameObject at = parent;
			foreach (string name in path.Split('/'))
			{
				Transform found = at.transform.Find(name);
				UIElement parentElement = at.GetComponent<UIElement>();
				at = found != null ? found.gameObject : Add(at, name);
				System.Type type = ElementType(name.Split(':')[0].Trim());
				if (type != null && at.GetComponent(type) == null)
				{
					at.AddComponent(type);
					// As the scene would hold it: a panel lists its children, a decorator its first.
					UIDecorator decorator = parentElement as UIDecorator;
					if (parentElement != null && (decorator == null || decorator.Child == null))
					{
						parentElement.AddChild(at.GetComponent<UIElement>());
					}
				}
			}
		}
	}

	static System.Type ElementType(string prefix)
	{
		switch (prefix)
		{
		case "Button": return typeof(UIButton);
		case "FullScreenButton": return typeof(UIButton);
		case "TextBlock": return typeof(UITextBlock);
		case "SystemText": return typeof(UISystemText);
		case "Image": return typeof(UIImage);
		case "Grid": return typeof(UIGrid);
		case "WrapPanel": return typeof(UIWrapPanel);
		case "StackPanel": return typeof(UIStackPanel);
		case "Border": return typeof(UIBorder);
		case "UIRoot": return typeof(UIRoot);
		default: return null;
		}
	}

	public static T Find<T>(GameObject parent, string name) where T : Component
	{
		return Helper.FindInChildren<T>(parent, name);
	}

	/// <summary>A finger lifted over the button: its release handlers run, as a touch's would.</summary>
	public static void Click(UIControl control)
	{
		typeof(UIControl).GetMethod("OnTouch", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.Invoke(control, new object[] { UIControl.StateType.Normal, true });
	}

	/// <summary>
	/// Application.Quit tells every live auto singleton that the application ends, after which none
	/// is made again in this process; each test clears that for itself (EngineReset).
	/// </summary>
	public static void ClearQuit()
	{
		foreach (System.Type type in typeof(MenuController).Assembly.GetTypes())
		{
			for (System.Type t = type.BaseType; t != null; t = t.BaseType)
			{
				if (t.IsGenericType && !t.ContainsGenericParameters && t.GetGenericTypeDefinition() == typeof(MonoSingletonAuto<>))
				{
					t.GetField("applicationQuit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
					break;
				}
			}
		}
	}

	/// <summary>A finger on the field, the text typed on the device's keyboard and the keyboard ended.</summary>
	public static void Type(UIControl field, string text)
	{
		Click(field);
		Frames(1);
		TouchScreenKeyboard.Type(text);
		Frames(1);
		TouchScreenKeyboard.End(false);
		Frames(1);
	}

	/// <summary>The Android back key pressed for one frame.</summary>
	public static void Back()
	{
		Input.PressKey(KeyCode.Escape);
		Frames(1);
		Input.ReleaseKey(KeyCode.Escape);
		Frames(1);
	}

	public static GameObject Add(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	/// <summary>
	/// The game server stand-in started in-process on a free port with the repository's data/ folder, and the game
	/// pointed at it with no player kept on the device; the caller stops it and points the game back.
	/// </summary>
	public static GameServer.Server StartServer()
	{
		PlayerPrefs.DeleteAll();
		GameFlowController.ForceRestart = false;
		GameServer.Server server = new GameServer.Server(GameServer.Server.FindDataFolder());
		server.Start(0);
		ServerDataManager.ServerURL = server.Url;
		return server;
	}

	/// <summary>
	/// The game server stand-in started in-process on a free port with the repository's data/
	/// folder, and the player logged in to it as the boot flow does, with the tutorial status read.
	/// Dispose stops it.
	/// </summary>
	public sealed class Server : System.IDisposable
	{
		public readonly GameServer.Server server;

		public Server()
		{
			server = MenuFixture.StartServer();
			ProfileManager pm = LogIn();
			// The server stand-in sends an empty cartel id for a player without a cartel,
			// where the game asks CartelUID.Valid() of every profile: the player founds one.
			Send(d => pm.DebugRequestAddReward("18001:" + MetaConstsManager.metaConsts.cartelCostToCreate, d));
			Send(d => pm.RequestCreateCartel("Crew", "motto", 2, (MetaCartel.Accessibility)0, 1, d));
			bool read = false;
			pm.StartCoroutine(Read(() => read = true));
			RunUntil(() => read);
		}

		// What the boot flow does after the log-in: the character cards checked, the tutorial status read.
		static System.Collections.IEnumerator Read(System.Action done)
		{
			yield return MonoSingletonAuto<CharacterManager>.Instance.StartCoroutine(MonoSingletonAuto<CharacterManager>.Instance.ValidateCards_Async());
			yield return MonoSingletonAuto<TutorialEventManager>.Instance.StartCoroutine(MonoSingletonAuto<TutorialEventManager>.Instance.ReadStatus_Async());
			done();
		}

		/// <summary>The logged-in player as the server keeps it.</summary>
		public GameServer.Player Me
		{
			get { return server.Players[(string)ProfileManager.Instance.GetUID()]; }
		}

		/// <summary>Runs a request over frames; true when it failed.</summary>
		public static bool Send(System.Action<ServerDataManager.ServerResponseDel> request)
		{
			bool? error = null;
			request(delegate(bool err) { error = err; });
			RunUntil(() => error.HasValue);
			return error.Value;
		}

		public void Dispose()
		{
			server.Stop();
			ServerDataManager.ServerURL = ServerDataManager.DefaultServerURL;
		}
	}

	/// <summary>The player logged in to the server at ServerDataManager.ServerURL as the boot flow does.</summary>
	public static ProfileManager LogIn()
	{
		if (MonoSingleton<ZALVATIAUnitySocialHelper>.Instance == null)
		{
			new GameObject("SocialHelper").AddComponent<ZALVATIAUnitySocialHelper>();
		}
		ProfileManager pm = ProfileManager.Instance;
		pm.ForceRestart();
		pm.StartCoroutine(pm.WaitForInit());
		RunUntil(() => pm.logInStatus == ProfileManager.LogInStatus.Ended || pm.logInStatus == ProfileManager.LogInStatus.Failed);
		Xunit.Assert.Equal(ProfileManager.LogInStatus.Ended, pm.logInStatus);
		return pm;
	}

	public static void RunUntil(System.Func<bool> done)
	{
		System.DateTime end = System.DateTime.UtcNow.AddSeconds(20);
		while (!done())
		{
			if (System.DateTime.UtcNow > end)
			{
				throw new System.TimeoutException();
			}
			PlayerLoop.RunFrame(0.02f);
			System.Threading.Thread.Sleep(1);
		}
	}
}
