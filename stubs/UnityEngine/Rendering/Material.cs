// Part of the stand-in for the Unity engine: Material and Shader. Nothing is drawn; a material
// keeps the colours, floats, vectors and textures set on it by name and reads them back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		internal Shader()
		{
		}

		public static int globalMaximumLOD { get; set; }

		/// <summary>
		/// This does nothing here; in Unity it loads all shaders in advance.
		/// </summary>
		public static void WarmupAllShaders()
		{
		}

		/// <summary>No shader files exist here: every name finds a blank placeholder, one per name.</summary>
		public static Shader Find(string name)
		{
			Shader shader;
			// Unity's Shader.Find returns null for a name it cannot find. Here an unknown name
			// still yields a Shader, and repeated calls return the same one, so a caller's null
			// check after Find never fires.
			if (!found.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader();
				shader.name = name;
				found[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		private readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Shader shader;
		public string[] shaderKeywords = new string[0];
		public int renderQueue = 2000;

		internal Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			shaderKeywords = (string[])source.shaderKeywords.Clone();
			renderQueue = source.renderQueue;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			vectors = new Dictionary<string, Vector4>(source.vectors);
			textures = new Dictionary<string, Texture>(source.textures);
			scales = new Dictionary<string, Vector2>(source.scales);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		/// <summary>True when a value of that name has been set (the placeholder shaders declare nothing).</summary>
		public bool HasProperty(string propertyName)
		{
			return colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || vectors.ContainsKey(propertyName) || textures.ContainsKey(propertyName);
		}

		public void SetColor(string propertyName, Color value)
		{
			colors[propertyName] = value;
		}

		public Color GetColor(string propertyName)
		{
			Color value;
			if (colors.TryGetValue(propertyName, out value))
			{
				return value;
			}
			Vector4 v;
			return vectors.TryGetValue(propertyName, out v) ? new Color(v.x, v.y, v.z, v.w) : new Color(0f, 0f, 0f, 0f);
		}

		public void SetFloat(string propertyName, float value)
		{
			floats[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			float value;
			return floats.TryGetValue(propertyName, out value) ? value : 0f;
		}

		public void SetVector(string propertyName, Vector4 value)
		{
			vectors[propertyName] = value;
		}

		public Vector4 GetVector(string propertyName)
		{
			Vector4 value;
			if (vectors.TryGetValue(propertyName, out value))
			{
				return value;
			}
			Color c;
			return colors.TryGetValue(propertyName, out c) ? new Vector4(c.r, c.g, c.b, c.a) : Vector4.zero;
		}

		public void SetTexture(string propertyName, Texture value)
		{
			textures[propertyName] = value;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture value;
			return textures.TryGetValue(propertyName, out value) ? value : null;
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			scales[propertyName] = scale;
		}

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 value;
			return scales.TryGetValue(propertyName, out value) ? value : Vector2.one;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			offsets[propertyName] = offset;
		}

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 value;
			return offsets.TryGetValue(propertyName, out value) ? value : Vector2.zero;
		}
	}
}
