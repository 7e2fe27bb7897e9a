// Part of the stand-in for the Unity engine (assembly UnityEngine): Application (paths, platform, quit,
// level loading). Loading a level only records its name and, unless additive, destroys what is not
// kept by DontDestroyOnLoad; engine scenes are not part of the stand-in.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Application
	{
		static string s_PersistentDataPath;

		public static bool isPlaying
		{
			get { return true; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		// Set by Quit; the host ends its loop when it sees it.
		public static bool quitRequested { get; private set; }

		public static string lastOpenedURL { get; private set; }

		public static int targetFrameRate { get; set; }

		public static ThreadPriority backgroundLoadingPriority { get; set; }

		public static string loadedLevelName { get; private set; }

		public static bool isLoadingLevel
		{
			get { return false; }
		}

		// Env UNITY_PERSISTENT_DATA_PATH, else a folder under the system's temp folder.
		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
				{
					string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
					if (string.IsNullOrEmpty(path))
						path = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn", "persistent");
					Directory.CreateDirectory(path);
					s_PersistentDataPath = path;
				}
				return s_PersistentDataPath;
			}
		}

		// Env UNITY_DATA_PATH, else the repository's data/ folder, else a folder under the temp folder.
		public static string dataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
				if (!string.IsNullOrEmpty(path))
					return path;
				string root = RepositoryRoot();
				return root != null ? Path.Combine(root, "data") : Path.Combine(Path.GetTempPath(), "UnityEngineStandIn", "data");
			}
		}

		// The nearest folder holding Game.sln, above the program's folder or the working folder.
		internal static string RepositoryRoot()
		{
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					if (File.Exists(Path.Combine(d.FullName, "Game.sln")))
						return d.FullName;
				}
			}
			return null;
		}

		public static void Quit()
		{
			if (quitRequested)
				return;
			quitRequested = true;
			PlayerLoop.Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
		}

		// Level loading

		public static void LoadLevel(string name)
		{
			Load(name, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Load(name, true);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			Load(levelName, false);
			return new AsyncOperation(true);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			Load(levelName, true);
			return new AsyncOperation(true);
		}

		static void Load(string name, bool additive)
		{
			loadedLevelName = name;
			if (additive)
				return;
			foreach (GameObject go in GameObject.All().Where(g => g.transform.parent == null && !g.m_DontDestroyOnLoad).ToList())
				Object.Destroy(go);
		}

		internal static void Reset()
		{
			quitRequested = false;
			lastOpenedURL = null;
			loadedLevelName = null;
			targetFrameRate = -1;
			backgroundLoadingPriority = ThreadPriority.Normal;
		}
	}
}
