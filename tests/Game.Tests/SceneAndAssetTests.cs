/*
 * Tests scene loading, asset lookup, object pools and the camera, advancing time with
 * PlayerLoop.RunFrame at 30 frames a second. Scenes are covered through SceneHelper and through
 * MenuControllerScenes groups, whose root objects are found, deactivated or destroyed.
 * AssetManager works from an asset list and files written to a temporary folder, which environment
 * variables point it to. Pools are checked for reuse and for the order of their callbacks;
 * CameraManager for shake, cover-point moves and timeline camera proxies. Destroyed objects are
 * checked after a frame with Unity's overloaded == null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Scene utilities, asset lists with AssetManager, object pools, camera shake.</summary>
public class SceneAndAssetTests : EngineReset
{
	/// <summary>
	/// One frame at 30 frames a second. A 0.5 s camera move takes 15 such frames.
	/// </summary>
	const float Frame = 1.0f / 30.0f;

	static void RunFrames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerLoop.RunFrame(Frame);
		}
	}

	[Fact]
	public void SceneHelperLoadsOnlyMissingScenesAndUnloadsByRoot()
	{
		GameObject hud = new GameObject("HUD");
		// A HUD root already exists, so HUD is not loaded and the loaded level name stays null.
		// Map has no root, so it loads.
		MonoSingletonAuto<SceneManager>.Instance.StartCoroutine(SceneHelper.LoadSceneAdditive("HUD"));
		Assert.Null(Application.loadedLevelName);
		MonoSingletonAuto<SceneManager>.Instance.StartCoroutine(SceneHelper.LoadSceneAdditive("Map"));
		Assert.Equal("Map", Application.loadedLevelName);

		// The first unload finds HUD's root and destroys it a frame later. A second unload finds
		// nothing and returns false.
		Assert.True(SceneHelper.UnloadScene("HUD"));
		RunFrames(1);
		Assert.True(hud == null);
		Assert.False(SceneHelper.SceneLoaded("HUD"));
		Assert.False(SceneHelper.UnloadScene("HUD"));
	}

	[Fact]
	public void MenuSceneGroupsLoadKeepTheirRootsAndUnload()
	{
		// The menu object with its groups, and the root object that the scene "Main" would hold.
		GameObject menu = new GameObject("Menu", typeof(MenuControllerScenes));
		GameObject mainGroup = new GameObject("MainGroup", typeof(SceneGroup));
		mainGroup.transform.parent = menu.transform;
		mainGroup.GetComponent<SceneGroup>().groupID = "Main";
		// The "Main" group lists the scenes Main and Map.
		mainGroup.GetComponent<SceneGroup>().CreateSceneList(new[] { "Main", "Map" });
		GameObject mainRoot = new GameObject("Main");
		MenuControllerScenes scenes = menu.GetComponent<MenuControllerScenes>();

		// Main's root exists and "Absent" names no group, so only Map is unloaded.
		Assert.Equal(new[] { "Map" }, scenes.EnumerateUnloadedScenes(new[] { "Main", "Absent" }));
		// Loading the hierarchy takes frames, so three are run before its state is checked.
		menu.GetComponent<MenuControllerScenes>().StartCoroutine(scenes.LoadSceneHierarchyAsync(new[] { "Main" }));
		RunFrames(3);
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.True(scenes.AttachedSceneGroup("Main").Loaded);
		Assert.Same(mainRoot, scenes.SceneRootNode("Main"));
		Assert.Equal(new[] { "Main" }, scenes.LoadedGroups());
		// Made by hand so the group has a root for Map as well.
		new GameObject("Map");	// the root that loading the scene "Map" would have made

		// With false, Unload deactivates the roots rather than destroying them, and the group no
		// longer reports a root.
		scenes.Unload("Main", false);
		Assert.False(mainRoot.activeSelf);
		Assert.Equal(new[] { "Main" }, scenes.UnloadedGroups());
		Assert.Null(scenes.SceneRootNode("Main"));

		// Loads another scene first. Reloading "Main" then only reactivates its roots, so the
		// loaded level name stays "Other".
		Application.LoadLevelAdditive("Other");
		menu.GetComponent<MenuControllerScenes>().StartCoroutine(scenes.Load("Main"));
		RunFrames(3);
		Assert.True(mainRoot.activeSelf);
		Assert.Equal("Other", Application.loadedLevelName);
		// The roots of Main and Map.
		Assert.Equal(2, scenes.RootNodeMap().Count);

		scenes.AttachedSceneGroup("Main").ActivateRootNodes(false, false);
		Assert.False(mainRoot.activeSelf);
		// With true, the roots are destroyed, which is seen a frame later.
		scenes.Unload(true);
		RunFrames(1);
		Assert.True(mainRoot == null);
	}

	[Fact]
	public void AssetManagerFindsAListedAssetAndInstallsThePackageFiles()
	{
		// A unique folder per run. The asset list names one local asset and its bundle.
		string root = Path.Combine(Path.GetTempPath(), "StartTests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(root, "Resources", "Weapons"));
		Directory.CreateDirectory(Path.Combine(root, "bundles"));
		File.WriteAllText(Path.Combine(root, "Resources", "AssetList.json"),
			"{\"dataVersion\":1,\"assetInfo\":[{\"bundlePath\":\"bundles/weapons\",\"sourcePath\":\"Assets/Weapons/SMG_Barrel.prefab\"," +
			"\"destinationPath\":\"Weapons/SMG_Barrel.txt\",\"guid\":\"5a1f\",\"dependencyBundles\":[],\"localAsset\":true}]}");
		File.WriteAllText(Path.Combine(root, "Resources", "Weapons", "SMG_Barrel.txt"), "barrel");
		File.WriteAllText(Path.Combine(root, "bundles", "weapons"), "bundle");
		// Any installed copy left from an earlier run is removed so the install step writes it
		// fresh.
		string installed = Path.Combine(Application.persistentDataPath, "bundles", "weapons");
		if (File.Exists(installed))
		{
			File.Delete(installed);
		}
		// Points the engine's resources and data paths at the temporary folder. Both are cleared
		// in finally.
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(root, "Resources"));
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", root);
		try
		{
			Assert.True(AssetManager.AssetExists("Assets/Weapons/SMG_Barrel.prefab"));
			Assert.False(AssetManager.AssetExists("Assets/Weapons/SMG_Stock.prefab"));

			// The asset loads over frames: not yet loaded here. A second request returns the same
			// reference and queues its callback.
			AssetRef first = AssetManager.LoadAsset("Assets/Weapons/SMG_Barrel.prefab", true);
			Assert.False(first.Loaded);
			List<AssetRef> called = new List<AssetRef>();
			AssetRef second = AssetManager.LoadAsset("Assets/Weapons/SMG_Barrel.prefab", called.Add, true);
			RunFrames(2);
			Assert.Same(first, second);
			Assert.Equal(new[] { first }, called);
			Assert.Equal("barrel", ((TextAsset)first.Asset).text);
			// Lookup ignores case and also matches a partial path.
			Assert.Same(first, AssetManager.FindAsset("assets/weapons/smg_barrel.prefab"));
			Assert.Same(first, AssetManager.FindAssetByPartialPath("SMG_Barrel"));
			// An asset not in the list still comes back loaded, as a Material.
			AssetRef material = AssetManager.LoadAsset("Assets/Interface/Missing.mat");
			Assert.True(material.Loaded);
			Assert.IsType<Material>(material.Asset);

			// Unloading through the reference keeps it registered; unloading through the manager
			// removes it.
			first.UnloadAsset();
			Assert.Same(first, AssetManager.FindAsset("Assets/Weapons/SMG_Barrel.prefab"));
			AssetManager.UnloadAsset("Assets/Weapons/SMG_Barrel.prefab");
			Assert.Null(AssetManager.FindAsset("Assets/Weapons/SMG_Barrel.prefab"));
			Assert.False(first.Loaded);

			List<AssetManager.ContentUpdateResult> results = new List<AssetManager.ContentUpdateResult>();
			// Install reports a start and then completion, over two frames.
			MonoSingletonAuto<AssetManager>.Instance.InstallPackageFilesToLocalStorage(results.Add);
			RunFrames(2);
			Assert.Equal(new[] { AssetManager.ContentUpdateResult.successStartingInstall, AssetManager.ContentUpdateResult.successComplete }, results);
			Assert.Equal("bundle", File.ReadAllText(installed));
			Assert.Equal(1.0f, MonoSingletonAuto<AssetManager>.Instance.NormalisedContentProgress());
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
			Directory.Delete(root, true);
			if (File.Exists(installed))
			{
				File.Delete(installed);
			}
		}
	}

	sealed class Recycled : MonoBehaviour, IPoolRecycleable
	{
		/// <summary>
		/// Records each pool callback in the order the pool calls it.
		/// </summary>
		public List<string> calls = new List<string>();
		public void PoolObject_Warmup() { calls.Add("warmup"); }
		public void PoolObject_Start() { calls.Add("start"); }
		public void PoolObject_OnDestroy() { calls.Add("destroy"); }
	}

	[Fact]
	public void ObjectPoolsReuseReleasedInstances()
	{
		GameObject prefab = new GameObject("HitEffect", typeof(PoolObject), typeof(Recycled));
		prefab.SetActive(false);
		ObjectPoolManager pools = SceneManager.ObjectPools;
		pools.WarmUpObjectPools(new[] { prefab.GetComponent<PoolObject>() });

		GameObject first = pools.Instantiate(prefab, new Vector3(1, 2, 3), Quaternion.identity);
		Assert.True(first.activeSelf);
		Assert.Equal(new Vector3(1, 2, 3), first.transform.position);
		Assert.False(first.GetComponent<PoolObject>().IsAvailable);
		// Destroy returns the instance to the pool, deactivated and available again.
		Assert.True(pools.Destroy(first));
		Assert.False(first.activeSelf);
		Assert.True(first.GetComponent<PoolObject>().IsAvailable);
		GameObject second = pools.Instantiate(prefab, false);
		Assert.Same(first, second);
		// Warm-up runs once; start runs each time the instance is handed out.
		Assert.Equal(new[] { "warmup", "start", "destroy", "start" }, first.GetComponent<Recycled>().calls);
		// The only warmed instance is taken again, so this instantiate returns a different object.
		Assert.NotSame(first, pools.Instantiate(prefab, true));

		// An object the pools did not make is refused.
		Assert.False(pools.Destroy(new GameObject("NotPooled")));
		pools.ReleaseAllPools();
		RunFrames(1);
		Assert.True(first == null);
	}

	[Fact]
	public void CameraShakeDecaysOverFrames()
	{
		GameObject cameraObject = new GameObject("Main Camera", typeof(Camera));
		cameraObject.tag = "MainCamera";
		cameraObject.transform.position = new Vector3(0, 2, -5);
		MonoSingletonAuto<CameraManager>.Instance.GetCameraPosition();
		// the shake's offsets are random: a fixed seed keeps the comparison of the halves repeatable
		typeof(ZALVATIA.Utils).GetField("randomGenerator", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new System.Random(1));
		CameraManager.SetShake(1.0f, 1.0f);

		float firstHalf = 0.0f;
		float secondHalf = 0.0f;
		// Sixteen frames. The peak of frames 0–5 is compared with the peak of frames 9–15; frames
		// 6–8 are skipped.
		for (int i = 0; i < 16; i++)
		{
			PlayerLoop.RunFrame(Frame);
			float offset = (cameraObject.transform.position - new Vector3(0, 2, -5)).magnitude;
			if (i < 6)
			{
				firstHalf = Mathf.Max(firstHalf, offset);
			}
			else if (i > 8)
			{
				secondHalf = Mathf.Max(secondHalf, offset);
			}
		}
		Assert.True(firstHalf > secondHalf);
		Assert.True(firstHalf > 0.05f);
		// Two more frames bring the camera back to rest, and the manager's position matches.
		RunFrames(2);
		Assert.Equal(new Vector3(0, 2, -5), cameraObject.transform.position);
		Assert.Equal(new Vector3(0, 2, -5), MonoSingletonAuto<CameraManager>.Instance.GetCameraPosition());
	}

	[Fact]
	public void CameraMovesToCoverPointsAndFollowsActiveProxies()
	{
		GameObject cameraObject = new GameObject("Main Camera", typeof(Camera));
		cameraObject.tag = "MainCamera";
		GameObject end = new GameObject("CoverCam", typeof(Camera));
		end.GetComponent<Camera>().enabled = false;
		end.transform.position = new Vector3(4, 1, 0);
		end.GetComponent<Camera>().fieldOfView = 40.0f;
		MoveToCoverPointInfo info = new MoveToCoverPointInfo();
		info.endCamera = end.GetComponent<Camera>();
		info.runningTime = 0.5f;

		CameraManager.StartMoveToCoverPoint(info, false);
		PlayerLoop.RunFrame(Frame);
		Assert.Equal(CameraManager.CameraMode.MoveToCoverPoint, CameraManager.GetCameraMode());
		// After one frame the camera is part way toward x = 4.
		Assert.InRange(cameraObject.transform.position.x, 0.001f, 3.9f);
		// 1 + 15 frames cover the 0.5 s move, so the camera arrives with the end camera's position
		// and field of view.
		RunFrames(15);
		Assert.Equal(CameraManager.CameraMode.AtCoverPoint, CameraManager.GetCameraMode());
		Assert.Equal(new Vector3(4, 1, 0), cameraObject.transform.position);
		Assert.Equal(40.0f, cameraObject.GetComponent<Camera>().fieldOfView);

		// A timeline's camera proxy takes the camera while it is active; then the camera blends back.
		new GameObject("Timeline", typeof(CameraTimelineHandler));
		GameObject proxy = new GameObject("CameraProxy", typeof(ZALVATIA.CameraProxy));
		proxy.transform.position = new Vector3(0, 9, 0);
		RunFrames(1);
		Assert.Equal(1, ZALVATIA.CameraProxy.GlobalProxyListSize());
		Assert.Equal(new Vector3(0, 9, 0), cameraObject.transform.position);
		// Deactivating the proxy removes it from the global list. The camera then returns to the
		// cover point.
		proxy.SetActive(false);
		RunFrames(20);
		Assert.Equal(0, ZALVATIA.CameraProxy.GlobalProxyListSize());
		Assert.Equal(new Vector3(4, 1, 0), cameraObject.transform.position);
	}
}
