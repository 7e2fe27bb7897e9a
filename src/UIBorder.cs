/*
 * Draws a rectangular border around at most one child element as a Unity mesh, in a solid colour,
 * from a supplied material, or as a nine-slice atlas sprite. Each property setter raises a change
 * notification, and Awake subscribes handlers that invalidate layout and mesh and rebuild the
 * material. MeasureOverride adds border and padding to the child's desired size, and
 * ArrangeOverride shrinks the final rect by them before placing the child. BuildMesh creates the
 * mesh, MeshFilter and MeshRenderer on demand, creates the material if it is missing, and hands
 * the geometry to UIBorderDrawer. Material values set before a material exists are queued in
 * materialFloatValues and applied when CreateMaterial runs.
 */
using UnityEngine;
using System.Collections.Generic;
using ZALVATIA;

public sealed class UIBorder : UIDecorator, IAtlas
{
	/// <summary>
	/// None builds no mesh and removes the mesh components; the other values choose where
	/// CreateMaterial gets its material and how the drawer builds geometry.
	/// </summary>
	public enum BorderType
	{
		None,
		Solid,
		Material,
		NineSlice
	}

	[SerializeField]
	protected BorderType type = BorderType.Solid;
	[SerializeField]
	protected bool fill;
	[SerializeField]
	protected Color colour = Color.white;
	[SerializeField]
	protected UIAtlas atlas;
	[SerializeField]
	protected string atlasSprite = string.Empty;
	[SerializeField]
	protected Material atlasOverrideMaterial;
	[SerializeField]
	protected Material imageMaterial;
	[SerializeField]
	protected bool setBorderFromSprite;
	[SerializeField]
	protected bool setInnerMarginFromSprite;
	[SerializeField]
	protected bool generateUV2;
	[SerializeField]
	protected bool castShadows;
	[SerializeField]
	protected bool receiveShadows;
	[SerializeField]
	protected int batchingGroup;

	/// <summary>
	/// Created on first BuildMesh.
	/// </summary>
	private UIBorderDrawer borderDrawer;
	private Mesh mesh;
	private Material material;
	/// <summary>
	/// The batching group that was in effect when the current material was made. CreateMaterial
	/// releases the old material under this group even after BatchingGroup has changed.
	/// </summary>
	private int materialBatchingGroup;
	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;

	/// <summary>
	/// Float values queued while no material exists. SetMaterialValues applies them once and then
	/// clears the queue.
	/// </summary>
	private Dictionary<string, float> materialFloatValues = new Dictionary<string, float>();

	/// <summary>
	/// Like every setter below, this one raises a notification only when the value actually
	/// changes, so assigning the same value triggers no rebuild.
	/// </summary>
	public BorderType Type
	{
		get
		{
			return type;
		}
		set
		{
			if (type != value)
			{
				type = value;
				NotifyPropertyChanged("Type");
			}
		}
	}

	public bool Fill
	{
		get
		{
			return fill;
		}
		set
		{
			if (fill != value)
			{
				fill = value;
				NotifyPropertyChanged("Fill");
			}
		}
	}

	public Color Colour
	{
		get
		{
			return colour;
		}
		set
		{
			if (colour != value)
			{
				colour = value;
				NotifyPropertyChanged("Colour");
			}
		}
	}

	public UIAtlas Atlas
	{
		get
		{
			return atlas;
		}
		set
		{
			if (atlas != value)
			{
				atlas = value;
				NotifyPropertyChanged("Atlas");
			}
		}
	}

	public string AtlasSprite
	{
		get
		{
			return atlasSprite;
		}
		set
		{
			if (atlasSprite != value)
			{
				atlasSprite = value;
				NotifyPropertyChanged("AtlasSprite");
			}
		}
	}

	public Material AtlasOverrideMaterial
	{
		get
		{
			return atlasOverrideMaterial;
		}
		set
		{
			if (atlasOverrideMaterial != value)
			{
				atlasOverrideMaterial = value;
				NotifyPropertyChanged("AtlasOverrideMaterial");
			}
		}
	}

	public Material ImageMaterial
	{
		get
		{
			return imageMaterial;
		}
		set
		{
			if (imageMaterial != value)
			{
				imageMaterial = value;
				NotifyPropertyChanged("ImageMaterial");
			}
		}
	}

	public bool SetBorderFromSprite
	{
		get
		{
			return setBorderFromSprite;
		}
		set
		{
			if (setBorderFromSprite != value)
			{
				setBorderFromSprite = value;
				// SetBorderFromAtlasSprite does not test the flag, so the border is copied from
				// the sprite whether the flag is switched on or off.
				SetBorderFromAtlasSprite();
				NotifyPropertyChanged("SetBorderFromSprite");
			}
		}
	}

	public bool SetInnerMarginFromSprite
	{
		get
		{
			return setInnerMarginFromSprite;
		}
		set
		{
			if (setInnerMarginFromSprite != value)
			{
				setInnerMarginFromSprite = value;
				// SetInnerMarginFromAtlasSprite tests the flag itself, so switching it off leaves
				// the child's current margin in place.
				SetInnerMarginFromAtlasSprite();
				NotifyPropertyChanged("SetInnerMarginFromSprite");
			}
		}
	}

	public bool GenerateUV2
	{
		get
		{
			return generateUV2;
		}
		set
		{
			if (generateUV2 != value)
			{
				generateUV2 = value;
				NotifyPropertyChanged("GenerateUV2");
			}
		}
	}

	public bool CastShadows
	{
		get
		{
			return castShadows;
		}
		set
		{
			if (castShadows != value)
			{
				castShadows = value;
				NotifyPropertyChanged("CastShadows");
			}
		}
	}

	public bool ReceiveShadows
	{
		get
		{
			return receiveShadows;
		}
		set
		{
			if (receiveShadows != value)
			{
				receiveShadows = value;
				NotifyPropertyChanged("ReceiveShadows");
			}
		}
	}

	public int BatchingGroup
	{
		get
		{
			return batchingGroup;
		}
		set
		{
			if (batchingGroup != value)
			{
				batchingGroup = value;
				NotifyPropertyChanged("BatchingGroup");
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		
		// These handlers are registered only while the UIBorder bit in
		// propertyChangedSubscriberFlags is unset; the bit is set at the end of this block.
		if ((propertyChangedSubscriberFlags & PropertyChangedSubscriberFlags.UIBorder) == 0)
		{
			new PropertyChangedSubscriber<UIBorder>("Type").Do(new System.Action<UIBorder> ((UIBorder x) => x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Arrange | UIElement.InvalidateFlags.Mesh)));
			new PropertyChangedSubscriber<UIBorder>("Fill").Do(new System.Action<UIBorder> ((UIBorder x) => x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Arrange | UIElement.InvalidateFlags.Mesh)));
			new PropertyChangedSubscriber<UIBorder>("Colour").Do(new System.Action<UIBorder> ((UIBorder x) => x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Arrange | UIElement.InvalidateFlags.Mesh)));
			new PropertyChangedSubscriber<UIBorder>("GenerateUV2").Do(new System.Action<UIBorder> ((UIBorder x) => x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Arrange | UIElement.InvalidateFlags.Mesh)));
			
			new PropertyChangedSubscriber<UIBorder>("Atlas").Do(new System.Action<UIBorder> ((UIBorder x) => x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Arrange | UIElement.InvalidateFlags.Mesh | UIElement.InvalidateFlags.Material)));
			new PropertyChangedSubscriber<UIBorder>("AtlasSprite").Do(new System.Action<UIBorder> ((UIBorder x) => x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Arrange | UIElement.InvalidateFlags.Mesh | UIElement.InvalidateFlags.Material)));
			new PropertyChangedSubscriber<UIBorder>("AtlasOverrideMaterial").Do(new System.Action<UIBorder> ((UIBorder x) => x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Arrange | UIElement.InvalidateFlags.Mesh | UIElement.InvalidateFlags.Material)));
			new PropertyChangedSubscriber<UIBorder>("ImageMaterial").Do(new System.Action<UIBorder> ((UIBorder x) => { x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Arrange | UIElement.InvalidateFlags.Mesh | UIElement.InvalidateFlags.Material); }));
			new PropertyChangedSubscriber<UIBorder>("SetBorderFromSprite").Do(new System.Action<UIBorder> ((UIBorder x) => x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Arrange | UIElement.InvalidateFlags.Mesh | UIElement.InvalidateFlags.Material)));

			// Colour also rebuilds the material, because Solid picks its shader by alpha and the
			// tint comes from the colour.
			new PropertyChangedSubscriber<UIBorder>("Type").Do(new System.Action<UIBorder> ((UIBorder x) => x.CreateMaterial()));
			new PropertyChangedSubscriber<UIBorder>("Colour").Do(new System.Action<UIBorder> ((UIBorder x) => x.CreateMaterial()));
			new PropertyChangedSubscriber<UIBorder>("Atlas").Do(new System.Action<UIBorder> ((UIBorder x) => x.CreateMaterial()));
			new PropertyChangedSubscriber<UIBorder>("AtlasSprite").Do(new System.Action<UIBorder> ((UIBorder x) => x.CreateMaterial()));
			new PropertyChangedSubscriber<UIBorder>("AtlasOverrideMaterial").Do(new System.Action<UIBorder> ((UIBorder x) => x.CreateMaterial()));
			new PropertyChangedSubscriber<UIBorder>("ImageMaterial").Do(new System.Action<UIBorder> ((UIBorder x) => x.CreateMaterial()));
			
			// BatchingGroup only rebuilds the material. Layout and mesh are left alone.
			new PropertyChangedSubscriber<UIBorder>("BatchingGroup").Do(new System.Action<UIBorder> ((UIBorder x) => x.CreateMaterial()));

			new PropertyChangedSubscriber<UIBorder>("CastShadows").Do(new System.Action<UIBorder> ((UIBorder x) => x.OnCastShadowsChanged(x.CastShadows)));
			new PropertyChangedSubscriber<UIBorder>("ReceiveShadows").Do(new System.Action<UIBorder> ((UIBorder x) => { x.OnReceiveShadowsChanged(x.ReceiveShadows); }));
			
			propertyChangedSubscriberFlags |= PropertyChangedSubscriberFlags.UIBorder;
		}
		
		// Serialized flags are assigned without running the setters, so the sprite-derived sizes
		// are applied here.
		if (setBorderFromSprite)
		{
			SetBorderFromAtlasSprite();
		}

		if (setInnerMarginFromSprite)
		{
			SetInnerMarginFromAtlasSprite();
		}
	}
	
	/// <summary>
	/// A batched material goes back to UIMaterialManager when a valid instance exists. A
	/// non-batched material is destroyed here.
	/// </summary>
	protected override void OnDestroy()
	{
		if (mesh)
		{
			Destroy(mesh);
			mesh = null;
		}
		
		if (material)
		{
			if (UIMaterialManager.ShouldBatch(batchingGroup))
			{
				if (MonoSingletonAuto<UIMaterialManager>.ValidInstance())
				{
					MonoSingletonAuto<UIMaterialManager>.Instance.ReleaseSharedMaterial(material, true);
				}
			}
			else
			{
				Destroy(material);
			}
			
			material = null;
		}

		if (borderDrawer != null)
		{
			borderDrawer.OnDestroy();
			borderDrawer = null;
		}

		imageMaterial = null;
		atlas = null;
		atlasOverrideMaterial = null;
		meshFilter = null;
		meshRenderer = null;

		// SetMaterialValues checks for null, so it does nothing after this point.
		materialFloatValues = null;

		base.OnDestroy();
	}

	protected void SetMaterialColour()
	{
		if (material)
		{
			// All four channels are halved, alpha included; for example, white becomes (0.5, 0.5,
			// 0.5, 0.5).
			material.SetColor("_TintColor", colour * 0.5f);
		}
	}

	/// <summary>
	/// Applies the queued floats in one pass and then clears the queue, so each queued value is
	/// applied only once.
	/// </summary>
	protected void SetMaterialValues()
	{
		if (material && materialFloatValues != null)
		{
			foreach (KeyValuePair<string, float> materialFloatValue in materialFloatValues)
			{
				material.SetFloat(materialFloatValue.Key, materialFloatValue.Value);
			}
			materialFloatValues.Clear();
		}
	}

	/// <summary>
	/// Returns true when the value was applied at once. False means it was queued and will be
	/// applied by the next CreateMaterial.
	/// </summary>
	public bool SetMaterialPressed(bool pressed)
	{
		if (material)
		{
			material.SetFloat("_Pressed", pressed ? 1f : 0f);
			return true;
		}

		materialFloatValues["_Pressed"] = pressed ? 1f : 0f;
		return false;
	}

	/// <summary>
	/// Unlike SetMaterialValue, this does not queue: with no material it returns false and the
	/// scale is not stored.
	/// </summary>
	public bool SetMaterialScale(Vector2 scale)
	{
		if (material)
		{
			material.mainTextureScale = scale;
			return true;
		}

		return false;
	}

	public bool SetMaterialValue(string name, float value)
	{
		if (material)
		{
			material.SetFloat(name, value);
			return true;
		}

		materialFloatValues[name] = value;
		return false;
	}

	/// <summary>
	/// This does not queue either: with no material it returns false and the colour is not stored.
	/// </summary>
	public bool SetMaterialColour(string name, Color colour)
	{
		if (material)
		{
			material.SetColor(name, colour);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Acts only for NineSlice. The sprite's pixel border is divided by UIManager.DefinitionScalar
	/// and truncated; with a scalar of 2, 30 px gives 15 and 25 px gives 12. Measure is invalidated
	/// even when the atlas is null or the sprite is not found.
	/// </summary>
	public void SetBorderFromAtlasSprite()
	{
		if (type == BorderType.NineSlice)
		{
			if (atlas != null)
			{
				UIAtlas.SpriteInfo namedSpriteInfo = atlas.GetNamedSpriteInfo(atlasSprite);
				UIAtlas.SpriteUVs namedSpriteUVs = atlas.GetNamedSpriteUVs(atlasSprite);
				if (namedSpriteUVs != null)
				{
					RectOffset borderSizeInPixels = atlas.GetBorderSizeInPixels(namedSpriteInfo, namedSpriteUVs);
					borderSizeInPixels.left = (int)((float)borderSizeInPixels.left / UIManager.DefinitionScalar);
					borderSizeInPixels.right = (int)((float)borderSizeInPixels.right / UIManager.DefinitionScalar);
					borderSizeInPixels.top = (int)((float)borderSizeInPixels.top / UIManager.DefinitionScalar);
					borderSizeInPixels.bottom = (int)((float)borderSizeInPixels.bottom / UIManager.DefinitionScalar);
					border.left = borderSizeInPixels.left;
					border.right = borderSizeInPixels.right;
					border.top = borderSizeInPixels.top;
					border.bottom = borderSizeInPixels.bottom;
				}
			}
			
			Invalidate(InvalidateFlags.Measure);
		}
	}

	public void SetInnerMarginFromAtlasSprite()
	{
		// Needs a child. AddChild calls this again, so a child added later still receives the
		// margin.
		if (setInnerMarginFromSprite && type == BorderType.NineSlice && atlas != null && child != null)
		{
			UIAtlas.SpriteInfo namedSpriteInfo = atlas.GetNamedSpriteInfo(atlasSprite);
			UIAtlas.SpriteUVs namedSpriteUVs = atlas.GetNamedSpriteUVs(atlasSprite);
			if (namedSpriteUVs != null)
			{
				RectOffset innerMarginSizeInPixels = atlas.GetInnerMarginSizeInPixels(namedSpriteInfo, namedSpriteUVs);
				// Uses the same scaling as the border: each side is divided by DefinitionScalar
				// and truncated to an int.
				innerMarginSizeInPixels.left = (int)((float)innerMarginSizeInPixels.left / UIManager.DefinitionScalar);
				innerMarginSizeInPixels.right = (int)((float)innerMarginSizeInPixels.right / UIManager.DefinitionScalar);
				innerMarginSizeInPixels.top = (int)((float)innerMarginSizeInPixels.top / UIManager.DefinitionScalar);
				innerMarginSizeInPixels.bottom = (int)((float)innerMarginSizeInPixels.bottom / UIManager.DefinitionScalar);
				child.Margin = innerMarginSizeInPixels;
			}
		}
	}

	public override void AddChild(UIElement childToAdd)
	{
		base.AddChild(childToAdd);
		SetInnerMarginFromAtlasSprite();
	}

	protected override Size MeasureOverride(Size constraintSize)
	{
		// Border and padding are turned into sizes and adjusted for definition. Their sum is the
		// space the border itself takes.
		Size size = UIUtility.AdjustForDefinition(RectOffsetToSize(border));
		Size size2 = UIUtility.AdjustForDefinition(RectOffsetToSize(padding));

		Size desiredSize = new Size();
		Size extra = new Size(size.width + size2.width, size.height + size2.height);
		
		if (child)
		{
			// The child is measured in what remains, clamped at zero. A 100-wide constraint with
			// 30 of extra gives the child 70; with 120 of extra it gives 0.
			Size childConstraint = new Size(Mathf.Max(0.0f, constraintSize.width - extra.width), Mathf.Max(0.0f, constraintSize.height - extra.height));
			child.Measure(childConstraint);
			
			// take child width even if infinity
			desiredSize.width = child.DesiredSize.width + extra.width;
			
			// take child height even if infinity
			desiredSize.height = child.DesiredSize.height + extra.height;
		}
		else
		{
			// With no child, the desired size is just the border plus the padding.
			desiredSize = extra;
		}

		return desiredSize;
	}

	protected override Size ArrangeOverride(Size finalSize)
	{
		// The outer rect is shrunk by the border, then by the padding, and the child is arranged
		// in what is left. finalSize is returned unchanged.
		Rect outerRect = new Rect(0, 0, finalSize.width, finalSize.height);
		Rect innerRect = DeflateRect(outerRect, UIUtility.AdjustForDefinition(border));
		
		if (child)
		{
			Rect childRect = DeflateRect(innerRect, UIUtility.AdjustForDefinition(padding));
			child.Arrange(childRect);
		}

		return finalSize;
	}

	/// <summary>
	/// The origin moves by left and top while width and height shrink by both sides, clamped at
	/// zero. A rect at x 0 and 50 wide, with left 10 and right 10, gives x 10 and width 30.
	/// </summary>
	private static Rect DeflateRect(Rect rt, RectOffset thick)
	{
		return new Rect(rt.xMin + thick.left, rt.yMin + thick.top, Mathf.Max(0.0f, rt.width - thick.left - thick.right), Mathf.Max(0.0f, rt.height - thick.top - thick.bottom));
	}
	
	/// <summary>
	/// First decides whether the existing material can be kept. That happens only when the group is
	/// not batched and the material already matches the wanted shader, atlas material name or image
	/// material name. Otherwise it releases or destroys the old material and builds a new one.
	/// </summary>
	private void CreateMaterial()
	{
		bool createNewMaterial = true;
		
		if (material)
		{
			switch (type)
			{
				case BorderType.Solid:
					if (!UIMaterialManager.ShouldBatch(batchingGroup))
					{
						// Alpha of exactly 1 selects the opaque shader and anything lower the
						// transparent one, so a Colour change across that boundary swaps the
						// shader.
						bool diffuseSolid = colour.a == 1;
						if (diffuseSolid)
						{
							if (material.shader.name == "ZALVATIA/GUI/DiffuseSolid")
							{
								createNewMaterial = false;
							}
						}
						else
						{
							if (material.shader.name == "ZALVATIA/GUI/TransparentSolid")
							{
								createNewMaterial = false;
							}
						}
					}
					break;
				case BorderType.NineSlice:
					if (!UIMaterialManager.ShouldBatch(batchingGroup))
					{
						if (atlas)
						{
							Material materialFromAtlas = atlas.GetActiveMaterial(true);
							// The match is by material name only.
							if (materialFromAtlas && material.name == materialFromAtlas.name)
							{
								createNewMaterial = false;
							}
						}
					}
					break;
				case BorderType.Material:
					if (!UIMaterialManager.ShouldBatch(batchingGroup) && imageMaterial)
					{
						if (material.name == imageMaterial.name)
						{
							createNewMaterial = false;
						}
					}
					break;
				default:
					break;
			}

			// A material retained under a batching group is always replaced, never reused.
			createNewMaterial = createNewMaterial || UIMaterialManager.ShouldBatch(materialBatchingGroup);
			if (createNewMaterial)
			{
				// Released under the group it was retained with. In edit mode DestroyImmediate is
				// used, because Destroy may not be called outside play mode.
				if (UIMaterialManager.ShouldBatch(materialBatchingGroup))
				{
					MonoSingletonAuto<UIMaterialManager>.Instance.ReleaseSharedMaterial(material, true);
				}
				else if (Application.isPlaying)
				{
					Destroy(material);
				}
				else
				{
					DestroyImmediate(material);
				}
				material = null;
			}
		}
		
		if (createNewMaterial)
		{
			// Records the group used so that the next release matches the way this material was
			// obtained.
			materialBatchingGroup = batchingGroup;
			switch (type)
			{
				case BorderType.Solid:
				{
					Shader shader;
					if (colour.a != 1.0f)
					{
						shader = Shader.Find("ZALVATIA/GUI/TransparentSolid");
					}
					else
					{
						shader = Shader.Find("ZALVATIA/GUI/DiffuseSolid");
					}
					if (shader)
					{
						if (UIMaterialManager.ShouldBatch(batchingGroup))
						{
							material = UIMaterialManager.RetainSharedMaterial(shader, batchingGroup, colour);
						}
						else
						{
							material = new Material(shader);
						}
					}
					break;
				}
				case BorderType.NineSlice:
				{
					if (atlas)
					{
						Material materialFromAtlas = atlas.GetActiveMaterial(true);
						if (materialFromAtlas)
						{
							if (UIMaterialManager.ShouldBatch(batchingGroup))
							{
								material = UIMaterialManager.RetainSharedMaterial(materialFromAtlas, batchingGroup, colour);
							}
							else
							{
								material = new Material(materialFromAtlas);
							}

							// With an override set, the atlas-derived material is released or
							// destroyed. It is then replaced by a new copy of the override that
							// carries the atlas material's main texture.
							if (material && atlasOverrideMaterial != null)
							{
								if (UIMaterialManager.ShouldBatch(batchingGroup))
								{
									MonoSingletonAuto<UIMaterialManager>.Instance.ReleaseSharedMaterial(material, false);
								}

								Texture texture = material.mainTexture;
								if (!UIMaterialManager.ShouldBatch(batchingGroup))
								{
									if (Application.isPlaying)
									{
										Destroy(material);
									}
									else
									{
										DestroyImmediate(material);
									}
								}
								material = new Material(atlasOverrideMaterial);
								material.mainTexture = texture;
							}
						}
					}
					break;
				}
				case BorderType.Material:
					if (imageMaterial)
					{
						if (UIMaterialManager.ShouldBatch(batchingGroup))
						{
							material = UIMaterialManager.RetainSharedMaterial(imageMaterial, batchingGroup, colour);
						}
						else
						{
							material = new Material(imageMaterial);
						}
					}
					break;
				default:
					break;
			}
			
			// Assigned here as well as in BuildMesh, so a material rebuilt through a property
			// change reaches the renderer without waiting for a mesh build.
			if (meshRenderer)
			{
				meshRenderer.sharedMaterial = material;
			}
		}

		// Colour and queued values are applied whether or not the material was rebuilt. If no
		// material could be made, for example NineSlice without an atlas, the queued values stay
		// queued.
		SetMaterialColour();
		SetMaterialValues();
	}
	
	protected override void BuildMesh(UIClipper.ClipStatus clipStatus)
	{
		if (borderDrawer == null)
		{
			borderDrawer = new UIBorderDrawer();
		}
		
		// For None or a hidden element, the filter, renderer and mesh are removed so that nothing
		// is drawn. The next visible build recreates them.
		if (type == BorderType.None || GetIsVisibleInHierarchy() == false)
		{
			if (meshFilter)
			{
				if (Application.isPlaying)
				{
					Destroy(meshFilter);
				}
				else
				{
					DestroyImmediate(meshFilter);
				}
				meshFilter = null;
			}
			
			if (meshRenderer)
			{
				if (Application.isPlaying)
				{
					Destroy(meshRenderer);
				}
				else
				{
					DestroyImmediate(meshRenderer);
				}
				meshRenderer = null;
			}
			
			if (mesh)
			{
				if (Application.isPlaying)
				{
					Destroy(mesh);
				}
				else
				{
					DestroyImmediate(mesh);
				}
				mesh = null;
			}
			
			return;
		}
		
		if (mesh == null)
		{
			mesh	= new Mesh();
			// Marked dynamic because the mesh is cleared and refilled on every build.
			mesh.MarkDynamic();
		}
		
		if (meshFilter == null)
		{
			// Reuses components already on the GameObject before adding new ones.
			meshFilter = gameObject.GetComponent<MeshFilter>();
			if (!meshFilter)
			{
				meshFilter = gameObject.AddComponent<MeshFilter>();
			}
		}
		
		if (meshRenderer == null)
		{
			meshRenderer = gameObject.GetComponent<MeshRenderer>();
			if (!meshRenderer)
			{
				meshRenderer = gameObject.AddComponent<MeshRenderer>();
			}
		}
		
		if (meshRenderer)
		{
			meshRenderer.castShadows = castShadows;
			meshRenderer.receiveShadows = receiveShadows;
		}
		
		// The outer rect is offset by the pivot; for example, pivot (0.5, 0.5) with size 200x100
		// gives a rect starting at (-100, -50) that is 200 wide and 100 high.
		float left = -RenderTransform.pivot.x * RenderSize.width;
		float bottom = -RenderTransform.pivot.y * RenderSize.height;
		float wide = RenderSize.width;
		float high = RenderSize.height;

		UIBorderDrawer.DataIN dataIN = new UIBorderDrawer.DataIN();
		UIBorderDrawer.DataOUT dataOUT = new UIBorderDrawer.DataOUT();

		dataIN.atlas = atlas;
		dataIN.atlasSprite = atlasSprite;
		dataIN.border = UIUtility.AdjustForDefinition(border);
		dataIN.colour = colour;
		dataIN.fill = fill;
		dataIN.generateUV2 = generateUV2;

		// The material is created lazily here if it is still missing, because the drawer receives
		// it in dataIN.
		if (material == null)
		{
			CreateMaterial();
		}
		dataIN.material = material;

		dataIN.outer = new Rect(left, bottom, wide, high);
		dataIN.type = type;

		borderDrawer.BuildMesh(this, clipStatus, dataIN, ref dataOUT);

		// Skew is applied to the drawer's output vertices before they are copied into the mesh.
		if (RenderTransform.skew != Vector2.zero)
		{
			SkewVertices(RenderTransform.skew, dataOUT.meshVertices);
		}

		mesh.Clear();
		
		// With no vertices the mesh stays cleared but is still assigned to the filter below, which
		// draws nothing.
		if (dataOUT.meshVertices.Count > 0)
		{
			mesh.vertices = dataOUT.meshVertices.ToArray();
			mesh.colors = dataOUT.meshColours.ToArray();
			mesh.uv = dataOUT.meshUVs.ToArray();
			mesh.triangles = dataOUT.meshTriangles.ToArray();
			// UV2 is copied only when it was requested, matching what was passed to the drawer.
			if (dataIN.generateUV2)
			{
				mesh.uv2 = dataOUT.meshUV2s.ToArray();
			}

			if (meshRenderer)
			{
				meshRenderer.sharedMaterial = material;
			}
		}
		
		if (meshFilter)
		{
			meshFilter.mesh = mesh;
		}
	}
	
	/// <summary>
	/// Acts only for NineSlice. It drops the mesh, material, drawer and both mesh components so
	/// nothing here keeps referring to the atlas material; the next BuildMesh recreates them.
	/// </summary>
	public void ReleaseAtlasReferences()
	{
		if (Type == BorderType.NineSlice)
		{
			// mesh
			if (mesh)
			{
				Destroy(mesh);
				mesh = null;
			}
			
			// material
			if (material)
			{
				if (UIMaterialManager.ShouldBatch(batchingGroup))
				{
					if (MonoSingletonAuto<UIMaterialManager>.ValidInstance())
					{
						MonoSingletonAuto<UIMaterialManager>.Instance.ReleaseSharedMaterial(material, true);
					}
				}
				else
				{
					DestroyImmediate(material);
				}
				material = null;
			}
			
			// mesh filter
			if (meshFilter)
			{
				Destroy(meshFilter);
				meshFilter = null;
			}
			
			// mesh renderer
			if (meshRenderer)
			{
				Destroy(meshRenderer);
				meshRenderer = null;
			}
			
			if (borderDrawer != null)
			{
				borderDrawer = null;
			}
			
			// Also destroys whatever MeshFilter and MeshRenderer GetComponent still finds on the
			// GameObject, including ones this class did not cache.
			if (GetComponent<MeshFilter>())
			{
				Destroy(GetComponent<MeshFilter>());
			}
			
			if (GetComponent<MeshRenderer>())
			{
				Destroy(GetComponent<MeshRenderer>());
			}
		}
	}
}
