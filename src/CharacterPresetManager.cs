/*
 * Defines serializable character presets: a base asset plus per-body-part replacement parts, morph
 * values and material texture layers. A singleton manager stores them keyed by name and asset
 * together. A preset can list the asset paths it needs and the texture property names it uses.
 * Static helpers fill a shared textureProperties list from a preset or by scanning shader
 * properties of a selected object's materials. Asynchronous creation registers a callback per
 * preset, loads every enumerated asset through an AssetBlob, and on completion passes the result
 * of CreateCharacterFromPreset to the callbacks registered for that preset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

/// <summary>
/// A name and a base asset together identify a preset; the manager matches on both.
/// </summary>
[Serializable]
public sealed class CharacterPreset
{
	public string
		name = string.Empty;
	public string
		asset = string.Empty;
	public List<BodyPartPreset>
		bodyPartPresets = new List<BodyPartPreset>();

	[Serializable]
	public sealed class MorphPreset
	{
		public float
			percent;
		public string
			channel;
	}

	[Serializable]
	public sealed class BodyPartPreset
	{
		public bool
			enabled = true;
		public string
			name = string.Empty;
		public string
			replacementPart = string.Empty;
		public List<MorphPreset>
			morphPresets = new List<MorphPreset>();
		public List<MaterialPreset>
			materialPresets = new List<MaterialPreset>();
	}

	[Serializable]
	public sealed class MaterialPreset
	{
		public string
			name = string.Empty;
		public List<TexturePreset>
			texturePresets = new List<TexturePreset>();
	}

	[Serializable]
	public sealed class TexturePreset
	{
		public string
			name = string.Empty;
		public string
			property = string.Empty;
		public string
			asset = string.Empty;
		public List<TextureLayerPreset>
			layers = new List<TextureLayerPreset>();
	}

	/// <summary>
	/// Same fields as TextureLayer. The defaults are neutral in CombineTextureLayers: multipliers
	/// 1, HSV shifts 0, opacity 1.
	/// </summary>
	[Serializable]
	public sealed class TextureLayerPreset
	{
		public string
			asset = string.Empty;
		public Vector2
			offset = Vector2.zero;
		public TextureLayer.BlendMode
			blendMode = TextureLayer.BlendMode.Normal;
		public float
			opacity = 1.0f;

		public float
			red = 1.0f,
			green = 1.0f,
			blue = 1.0f;

		public float
			hue = 0.0f,
			saturation = 0.0f,
			value = 0.0f;
	}

	/// <summary>
	/// The base asset comes first, then each part's non-empty replacement part, non-empty texture
	/// assets and layer assets in nesting order. Duplicates are kept.
	/// </summary>
	public string[]
	EnumerateAssets()
	{
		List<string> assets = new List<string>();
		assets.Add(asset);

		foreach(var partPreset in bodyPartPresets)
		{
			if(partPreset.replacementPart != string.Empty)
				assets.Add(partPreset.replacementPart);

			foreach(var materialPreset in partPreset.materialPresets)
			{
				foreach(var texturePreset in materialPreset.texturePresets)
				{
					if(texturePreset.asset != string.Empty)
						assets.Add(texturePreset.asset);

					foreach(var textureLayerPreset in texturePreset.layers)
					{
						// Layer assets are added with no empty check, so an empty string can
						// appear in the result.
						assets.Add(textureLayerPreset.asset);
					}
				}
			}
		}

		return assets.ToArray();
	}

	/// <summary>
	/// "_MainTex" always comes first. Example: texture presets for "_BumpMap", "_MainTex" and
	/// "_BumpMap", all with assets, give ["_MainTex", "_BumpMap"].
	/// </summary>
	public string[]
	EnumerateTextureProperties()
	{
		List<string> properties = new List<string>();
		properties.Add("_MainTex");

		foreach(var partPreset in bodyPartPresets)
		{
			foreach(var materialPreset in partPreset.materialPresets)
			{
				foreach(var texturePreset in materialPreset.texturePresets)
				{
					// A texture preset without an asset is skipped even if its property is set.
					if(texturePreset.asset != string.Empty && !properties.Contains(texturePreset.property))
						properties.Add(texturePreset.property);
				}
			}
		}

		return properties.ToArray();
	}
}

public sealed class CharacterPresetManager : MonoSingleton<CharacterPresetManager>
{
	public delegate void
		CharacterCreationDelegate(GameObject newObject, CharacterPreset preset);

	/// <summary>
	/// Bit flags that can be combined; for example bones | normals is 5.
	/// </summary>
	[Flags]
	public enum MeshAttribute
	{
		bones		= 1<<0,
		colours		= 1<<1,
		normals		= 1<<2,
		tangents	= 1<<3,
		uv			= 1<<4,
		uv1			= 1<<5,
		uv2			= 1<<6,
	}

	/// <summary>
	/// Static and shared by all callers; each Populate method clears it and refills it.
	/// </summary>
	public static List<string>
		textureProperties = new List<string>();

	public List<CharacterPreset>
		characterPresets = new List<CharacterPreset>();

	public bool Exists(CharacterPreset preset)
	{
		// Two presets may share a name if their assets differ; only the pair counts as a match.
		return characterPresets.FindIndex(x => { return (x.name == preset.name && x.asset == preset.asset); }) != -1;
	}

	public bool Exists(string name, string asset)
	{
		return characterPresets.FindIndex(x => { return (x.name == name && x.asset == asset); }) != -1;
	}

	public List<string> GetPresetsForAsset(string asset)
	{
		List<string> r = new List<string>();
		foreach(CharacterPreset p in characterPresets)
		{
			if(p.asset == asset)
				r.Add(p.name);
		}
		return (r);
	}

	public CharacterPreset GetPreset(string name)
	{
		// Returns the first preset with this name, whatever its asset.
		int index = characterPresets.FindIndex(x => { return x.name == name; });
		if(index != -1)
			return characterPresets[index];
		return null;
	}

	public CharacterPreset GetPreset(string name, string asset)
	{
		int index = characterPresets.FindIndex(x => { return (x.name == name && x.asset == asset); });
		if(index != -1)
			return characterPresets[index];
		return null;
	}

	/// <summary>
	/// An existing match is replaced in place at the same list position; otherwise the preset is
	/// appended.
	/// </summary>
	public void UpdatePreset(CharacterPreset preset)
	{
		int index = characterPresets.FindIndex(x => { return (x.name == preset.name && x.asset == preset.asset); });
		if(index == -1)
			characterPresets.Add(preset);
		else
			characterPresets[index] = preset;
	}


	public static void
	PopulateTexturePropertiesFromPreset(CharacterPreset preset)
	{
		textureProperties.Clear();
		textureProperties.AddRange(preset.EnumerateTextureProperties());
	}

	public static void
	PopulateTextureProperties(GameObject selection)
	{
		// "_MainTex" is always present, even when selection is null.
		textureProperties.Clear();
		textureProperties.Add("_MainTex");

		if(selection)
		{
			Renderer[] renderers = selection.GetComponentsInChildren<Renderer>();
			foreach(var renderer in renderers)
			{
				foreach(var material in renderer.sharedMaterials)
				{
					if(material)
					{
						for(int i = 0; i < ShaderUtilInterface.GetPropertyCount(material); i++)
						{
							// Only properties whose type value is 4 are collected, by name and
							// without duplicates.
							if(ShaderUtilInterface.GetPropertyType(material, i) == 4)
							{
								string propertyName = ShaderUtilInterface.GetPropertyName(material, i);
								if(!textureProperties.Contains(propertyName))
									textureProperties.Add(propertyName);
							}
						}
					}
				}
			}
		}
	}

	public sealed class
	PackedMaterialInfo
	{
		public Rect[]	rects;
		public Material	material;
	}

	public static Mesh
	GetMesh(Renderer renderer)
	{
		// Skinned renderers hold their own mesh; other renderers read it from a MeshFilter on the
		// same object, or get null if there is none.
		SkinnedMeshRenderer skin = renderer as SkinnedMeshRenderer;
		if(skin)
		{
			return skin.sharedMesh;
		}
		else
		{
			MeshFilter filter = renderer.GetComponent<MeshFilter>();
			if(filter)
				return filter.sharedMesh;
		}
		return null;
	}

	public static void
	SetMesh(Renderer renderer, Mesh mesh)
	{
		SkinnedMeshRenderer skin = renderer as SkinnedMeshRenderer;
		if(skin)
		{
			skin.sharedMesh = mesh;
		}
		else
		{
			MeshFilter filter = renderer.GetComponent<MeshFilter>();
			if(filter)
				filter.sharedMesh = mesh;
		}
	}
	
	public static void
	CreateCharacterFromPresetAsync(CharacterPreset preset, CharacterCreationDelegate del)
	{
		// Registered before Load starts, so the callback is in place whenever
		// OnCharacterPresetLoaded runs.
		RegisterCreateCallback(preset, del);

		AssetBlob assetBlob = new AssetBlob();
		assetBlob.AddAssets(preset.EnumerateAssets());
		assetBlob.OnLoadedCallback = new AssetBlob.LoadedDelegate(OnCharacterPresetLoaded);
		// Carries the preset so the static load callback knows which preset finished.
		assetBlob.UserParameter = preset;
		assetBlob.Load(false);
	}

	private static void
	OnCharacterPresetLoaded(AssetBlob assetBlob)
	{
		GameObject returnedObject = null;
		CharacterPreset preset = assetBlob.UserParameter as CharacterPreset;
		if(preset != null)
		{
			returnedObject = CreateCharacterFromPreset(preset);
			
			CharacterCreationDelegate del;
			// The callbacks are taken and removed together. If one preset is requested twice, each
			// request starts its own load. The first load to finish calls both callbacks, and the
			// later load finds none.
			asyncCreationDelegates.TryGetValue(preset, out del);
			asyncCreationDelegates.Remove(preset);
			if(del != null)
				del(returnedObject, preset);
		}
	}

	private static void
	RegisterCreateCallback(CharacterPreset preset, CharacterCreationDelegate del)
	{
		CharacterCreationDelegate asyncDelegate;
		asyncCreationDelegates.TryGetValue(preset, out asyncDelegate);
		// Adding to a null delegate yields del itself; further registrations build a multicast
		// delegate.
		asyncCreationDelegates[preset] = asyncDelegate + del;
	}

	private static GameObject
	CreateCharacterFromPreset(CharacterPreset preset)
	{
		return null;
	}

	public static void
	ApplyPresetToCharacter(CharacterPreset preset, GameObject character)
	{
	}

	private static List<string>
		defaultTextureProperties = new List<string>()
		{
			"_BackTex",
			"_BumpMap",
			"_BumpSpecMap",
			"_Control",
			"_DecalTex",
			"_Detail",
			"_DownTex",
			"_FrontTex",
			"_GlossMap",
			"_Illum",
			"_LeftTex",
			"_LightMap",
			"_LightTextureB0",
			"_MainTex",
			"_ParallaxMap",
			"_RightTex",
			"_ShadowOffset",
			"_Splat0",
			"_Splat1",
			"_Splat2",
			"_Splat3",
			"_TranslucencyMap",
			"_UpTex",
			"_Tex",
			"_Cube",
		};

	/// <summary>
	/// CharacterPreset does not override equality, so entries are keyed by object reference; two
	/// equal-looking presets get separate entries.
	/// </summary>
	private static Dictionary<CharacterPreset, CharacterCreationDelegate>
		asyncCreationDelegates = new Dictionary<CharacterPreset, CharacterCreationDelegate>();
}
