// Part of the stand-in for the Unity engine (assembly UnityEngine): Resources, TextAsset and AsyncOperation.
// Resources.Load reads a TextAsset from a file under the resources root (env UNITY_RESOURCES_PATH, else
// <repository>/data/Resources) when one ships, and a shipped .prefab file as a blank GameObject; missing art
// gives a blank placeholder of the asked type; anything else that does not ship is null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_Bytes;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(m_Bytes); }
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal AsyncOperation(bool done)
		{
			isDone = done;
			progress = done ? 1f : 0f;
			allowSceneActivation = true;
		}

		public bool isDone { get; internal set; }

		public float progress { get; internal set; }

		public int priority { get; set; }

		public bool allowSceneActivation { get; set; }
	}

	public static class Resources
	{
		static readonly HashSet<string> s_ArtTypes = new HashSet<string>
		{
			"Texture", "Material", "Font", "AudioClip", "Sprite", "Shader", "Mesh", "RuntimeAnimatorController", "GUISkin"
		};
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		static string Root
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
				if (!string.IsNullOrEmpty(path))
					return path;
				string repo = Application.RepositoryRoot();
				return repo != null ? Path.Combine(repo, "data", "Resources") : null;
			}
		}

		static bool IsArt(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				if (t.Namespace == "UnityEngine" && s_ArtTypes.Contains(t.Name))
					return true;
			}
			return false;
		}

		// The shipped file for a resource path, whatever its extension.
		static string FindFile(string path)
		{
			string root = Root;
			if (root == null)
				return null;
			string full = Path.Combine(root, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
				return null;
			string name = Path.GetFileName(full);
			return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name).OrderBy(f => f).FirstOrDefault();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string key = type.FullName + "|" + path;
			Object o;
			if (s_Loaded.TryGetValue(key, out o) && o != null)
				return o;
			o = null;
			string file = FindFile(path);
			if (file != null && Path.GetExtension(file) == ".prefab")
			{
				// a shipped prefab: a blank object of its name, which Instantiate copies
				if (type.IsAssignableFrom(typeof(GameObject)))
					o = new GameObject(Path.GetFileName(path));
			}
			else if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
				o = new TextAsset(File.ReadAllBytes(file));
			else if (IsArt(type) && !type.IsAbstract)
				o = CreateBlank(type);
			if (o == null)
				return null;
			o.name = Path.GetFileName(path);
			s_Loaded[key] = o;
			return o;
		}

		static Object CreateBlank(Type type)
		{
			return Object.CreateBlank(type);
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string dir = Root == null ? null : Path.Combine(Root, path);
			if (dir == null || !Directory.Exists(dir) || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				return Object.TypedArray(systemTypeInstance, new Object[0]);
			IEnumerable<Object> items = Directory.GetFiles(dir).OrderBy(f => f).Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), systemTypeInstance));
			return Object.TypedArray(systemTypeInstance, items.Where(o => o != null));
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		// Every live object of the type, including inactive ones.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.TypedArray(type, Object.LiveObjects().Where(o => type.IsInstanceOfType(o)));
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return Object.LiveObjects().OfType<T>().ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation(true);
		}
	}
}
