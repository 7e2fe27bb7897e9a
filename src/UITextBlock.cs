/*
 * Renders a string as one textured quad per character for the UI layout system, with word
 * wrapping, alignment, four orientations, single-line scale-to-fit and inline colour tags.
 * Property setters only store a value and raise NotifyPropertyChanged. Subscribers registered in
 * Awake turn those notifications into Invalidate calls, array reallocation or material updates.
 * Measure and arrange go through CalculateRequiredSize, which rebuilds lineInfo with
 * UpdateLineInfo. BuildMesh then walks lineInfo, fills the per-character arrays and writes them to
 * the shared mesh, clipping each quad when partly clipped. The material is either retained from
 * UIMaterialManager for a batching group or copied from the font material, and is released or
 * destroyed to match on font change, group change and destroy.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZALVATIA;

/// <summary>
/// Plugs into UIElement by overriding MeasureOverride, ArrangeOverride, RenderOverride and
/// BuildMesh. The fields, properties and helpers below feed those four overrides.
/// </summary>
public class UITextBlock : UIElement
{
	/// <summary>
	///  Scale down to fit, scale up to fit, or just scale to fit.
	/// </summary>
	public enum ScaleToFitType
	{
		/// <summary>
		/// Scaling is considered only when singleLine is also set; with None, calculatedScale stays
		/// at fontScale times the manager and font adjustments.
		/// </summary>
		None,
		/// <summary>
		/// Rescales only when the line's width or height is larger than the constraint, so text can
		/// shrink but never grow.
		/// </summary>
		Down,
		/// <summary>
		/// Rescales only when both width and height are smaller than the constraint, so text can
		/// grow but never shrink.
		/// </summary>
		Up,
		/// <summary>
		/// Rescales unconditionally, by whichever of the width and height ratios is smaller, so the
		/// line touches the constraint on one axis.
		/// </summary>
		Both
	}

	/// <summary>
	///  Text Horizontal Alignment
	/// </summary>
	public enum TextHorizontalAlignmentType
	{
		Left,
		Center,
		Right,
		/// <summary>
		/// Starts at the left edge and spreads the unused width over the spaces. Each space gets
		/// (render width minus line width) divided by (words minus one); a one-word line gets no
		/// stretch.
		/// </summary>
		Justify
	}
	
	/// <summary>
	///  Text Vertical Alignment
	/// </summary>
	public enum TextVerticalAlignmentType
	{
		Top,
		/// <summary>
		/// The whole block of lines is positioned against the summed line heights, not line by
		/// line.
		/// </summary>
		Center,
		Bottom
	}
	
	/// <summary>
	///  Text orientation
	/// </summary>
	public enum TextOrientationType
	{
		Normal,
		/// <summary>
		/// Right and Left lay text out along the element's height, so UpdateLineInfo gets the
		/// height as its wrap width and the measured size is swapped afterwards.
		/// </summary>
		Right,
		Left,
		UpsideDown
	}

	/// <summary>
	/// The Lines
	/// </summary>
	private sealed class TextLineInfo
	{
		/// <summary>
		/// Inclusive index of the line's first character in text. Tag characters are counted,
		/// because layout indexes the raw string.
		/// </summary>
		public int startIndex;
		/// <summary>
		/// Inclusive index of the last character. An empty line ends with endIndex below
		/// startIndex, or at -1 for empty text, so render loops over the line do nothing.
		/// </summary>
		public int endIndex;
		/// <summary>
		/// Count of space-separated words. Justify uses it to share out the slack.
		/// </summary>
		public int words;
		/// <summary>
		/// Scaled width of the line, including the EndAdjust correction for glyph overhang at its
		/// ends.
		/// </summary>
		public float width;
		/// <summary>
		/// Scaled line height, already including vertical pack spacing or, with vertical pack, the
		/// tight glyph span.
		/// </summary>
		public float height;
		/// <summary>
		/// Negated smallest glyph offsetY on the line when vertical pack found any glyph, otherwise
		/// zero. It is not multiplied by calculatedScale.
		/// </summary>
		public float yAdjust;
	}
	
	/// <summary>
	/// Receives the TextManagerMessage key and the looked-up message and returns the string to
	/// display. It is only consulted in UpdateTextFromManager.
	/// </summary>
	public event Func<string, string, string> onFormatTextEvent;
	
	[SerializeField]
	protected string text = string.Empty;
	
	[SerializeField]
	protected string textManagerMessage = string.Empty;
	
	[SerializeField]
	protected bool singleLine;
	
	[SerializeField]
	protected ScaleToFitType scaleToFit;
	
	[SerializeField]
	protected bool verticalPack;
	
	[SerializeField]
	protected float verticalPackSpacing;
	
	[SerializeField]
	protected TextHorizontalAlignmentType textHorizontalAlignment;
	
	[SerializeField]
	protected TextVerticalAlignmentType textVerticalAlignment;
	
	[SerializeField]
	protected TextOrientationType textOrientation;
	
	[SerializeField]
	protected Color fontColour = Color.white;
	
	[SerializeField]
	protected Color fontSecondaryColour = Color.black;

	/// <summary>
	/// Used for _ShadowColor only when the material also has an _OutlineColor property; otherwise
	/// the secondary colour feeds the shadow.
	/// </summary>
	[SerializeField]
	protected Color fontTertiaryColour = new Color(0f,0f,0f,0.5f);
	
	[SerializeField]
	protected UIFontStyle fontStyle;
	
	/// <summary>
	/// Multiplied with UIManager.ScaleAdjust and the font's ScaleAdjustment to form calculatedScale
	/// on each layout pass.
	/// </summary>
	[SerializeField]
	protected float fontScale = 1f;
	
	[SerializeField]
	protected UIFont.FontSpacing fontSpacing;
	
	/// <summary>
	/// When set while playing, each laid-out line becomes a separate child UITextBlock under a
	/// UIStackPanel, and this block's own mesh is cleared.
	/// </summary>
	[SerializeField]
	protected bool decompose;
	
	[SerializeField]
	protected bool castShadows;
	
	[SerializeField]
	protected bool receiveShadows;
	
	/// <summary>
	/// UIMaterialManager.ShouldBatch on this value decides whether sharedMaterial is retained from
	/// the manager or is a private copy owned by this component.
	/// </summary>
	[SerializeField]
	protected int batchingGroup;
	
	/// <summary>
	/// Filled only during BuildMesh. GetCharacter pushes on an opening colour tag and pops on
	/// &lt;/&gt;, and only when it is given a line. The top entry colours each glyph.
	/// </summary>
	private Stack<Color> colourStack = new Stack<Color>();
	
	/// <summary>
	/// Created in Initialise and marked dynamic because it is rebuilt on every BuildMesh. It is
	/// destroyed in OnDestroy.
	/// </summary>
	private Mesh sharedMesh;
	
	/// <summary>
	/// Ownership follows batchingGroup: a batched material goes back through ReleaseSharedMaterial,
	/// a private copy through GameObject.Destroy. Every replacement path releases the old one the
	/// same way.
	/// </summary>
	private Material sharedMaterial;
	
	private MeshFilter meshFilter;
	
	private MeshRenderer meshRenderer;
	
	private UIStackPanel decomposedStackPanel;

	/// <summary>
	/// Written by UpdateLineInfo and read by EndAdjust, AddLineInfo and BuildMesh. BuildMesh
	/// therefore draws at the scale of the most recent layout pass, including any scale-to-fit
	/// factor.
	/// </summary>
	private float calculatedScale = 1f;
	
	//These are the characters we want to set in this text
    private Vector4[] vertices;
	
	//These are the character's texture coordintes
	private Vector4[] uvs;
	
	//These are the character's vertex colour modifier
	private Color[] colours;
	
	//These tell whether the character's texture coordinates are flipped
	private bool[] flipped;
	/// <summary>
	/// Reused between builds and reallocated only when its length is not four corners per entry in
	/// vertices.
	/// </summary>
	private Vector3[] meshVertices;
	/// <summary>
	/// Six indices, that is two triangles, per character slot.
	/// </summary>
	private int[] meshTriangles;
	private Vector2[] meshUVs;
	private Color[] meshColours;
	
	/// <summary>
	/// Cleared and refilled by each UpdateLineInfo call. BuildMesh and LastCharacterExtents read it
	/// as left by the last layout.
	/// </summary>
	private List<TextLineInfo> lineInfo = new List<TextLineInfo>();

	/// <summary>
	/// Set by Initialise so the next RenderOverride syncs the renderer's enabled state with
	/// hierarchy visibility exactly once.
	/// </summary>
	private bool updateRendererEnabled;

	/// <summary>
	/// Kept in a field so OnDestroy can remove the same delegate instance that Awake added.
	/// </summary>
	private EventSet.EventDelegate fontChangedDelegate;
	
	public string Text
	{
		get
		{
			return this.text;		
		}
		set
		{
			// ValidateString may rewrite the value by reference, so the change check compares the
			// validated string.
			UIFont.ValidateString(ref value);
			
			// Unchanged values raise nothing, so the invalidate and array-reallocation subscribers
			// run only on a real change.
			if(this.text != value)
			{
				this.text = value;
				this.NotifyPropertyChanged("Text");
			}
		}
	}

	public string TextManagerMessage
	{
		get
		{
			return this.textManagerMessage;		
		}
		set
		{
			if(this.textManagerMessage != value)
			{
				// Its subscriber calls UpdateTextFromManager, which may in turn set Text and raise
				// a second notification.
				this.textManagerMessage = value;
				this.NotifyPropertyChanged("TextManagerMessage");
			}
		}
	}

	public bool SingleLine
	{
		get
		{
			return this.singleLine;		
		}
		set
		{
			if(this.singleLine != value)
			{
				this.singleLine = value;
				this.NotifyPropertyChanged("SingleLine");
			}
		}
	}
	
	public ScaleToFitType ScaleToFit
	{
		get
		{
			return this.scaleToFit;
		}
		set
		{
			if(this.scaleToFit != value)
			{
				this.scaleToFit = value;
				this.NotifyPropertyChanged("ScaleToFit");
			}
		}
	}
	
	public bool VerticalPack
	{
		get
		{
			return this.verticalPack;		
		}
		set
		{
			if(this.verticalPack != value)
			{
				this.verticalPack = value;
				this.NotifyPropertyChanged("VerticalPack");
			}
		}
	}
	
	public float VerticalPackSpacing
	{
		get
		{
			return this.verticalPackSpacing;		
		}
		set
		{
			if(this.verticalPackSpacing != value)
			{
				this.verticalPackSpacing = value;
				this.NotifyPropertyChanged("VerticalPackSpacing");
			}
		}
	}
	
	public TextHorizontalAlignmentType TextHorizontalAlignment
	{
		get
		{
			return this.textHorizontalAlignment;		
		}
		set
		{
			if(this.textHorizontalAlignment != value)
			{
				this.textHorizontalAlignment = value;
				this.NotifyPropertyChanged("TextHorizontalAlignment");
			}
		}
	}
	
	public TextVerticalAlignmentType TextVerticalAlignment
	{
		get
		{
			return this.textVerticalAlignment;		
		}
		set
		{
			if(this.textVerticalAlignment != value)
			{
				this.textVerticalAlignment = value;
				this.NotifyPropertyChanged("TextVerticalAlignment");
			}
		}
	}
	
	public TextOrientationType TextOrientation
	{
		get
		{
			return this.textOrientation;		
		}
		set
		{
			if(this.textOrientation != value)
			{
				this.textOrientation = value;
				this.NotifyPropertyChanged("TextOrientation");
			}
		}
	}

	public Color FontColour
	{
		get
		{
			return fontColour;
		}
		set
		{
			// Besides notifying, the new colour goes straight onto the renderer's material. The
			// renderer is looked up with GetComponent rather than the cached field.
			if(fontColour != value)
			{
				this.fontColour = value;

				MeshRenderer meshRenderer = this.GetComponent<MeshRenderer>();
				
				if(meshRenderer && meshRenderer.sharedMaterial)
				{
					// In a batching group, sharedMaterial is swapped for whatever
					// UIMaterialManager.ModifySharedMaterial returns for this group and colour,
					// and the renderer is pointed at it before the colour is set.
					if (UIMaterialManager.ShouldBatch(this.batchingGroup))
					{
						this.sharedMaterial = UIMaterialManager.Instance.ModifySharedMaterial(this.sharedMaterial, this.batchingGroup, this.fontColour);
						meshRenderer.sharedMaterial = this.sharedMaterial;
					}
					
					meshRenderer.sharedMaterial.color = fontColour; 
				}
				
				this.NotifyPropertyChanged("FontColour");
			}
		}
	}
	
	public Color FontSecondaryColour
	{
		get
		{
			return fontSecondaryColour;
		}
		set
		{
			if(fontSecondaryColour != value)
			{
				fontSecondaryColour = value;
				this.NotifyPropertyChanged("FontSecondaryColour");
			}
		}
	}

	public Color FontTertiaryColour
	{
		get
		{
			return this.fontTertiaryColour;
		}
		set
		{
			if(this.fontTertiaryColour != value)
			{
				this.fontTertiaryColour = value;
				this.NotifyPropertyChanged("FontTertiaryColour");
			}
		}
	}
	
	public UIFontStyle FontStyle
	{
		get
		{
			return this.fontStyle;
		}
		set
		{
			if(this.fontStyle != value)
			{
				this.fontStyle = value;
				this.NotifyPropertyChanged("FontStyle");
			}
		}
	}
	
	public float FontScale
	{
		get
		{
			return this.fontScale;
		}
		set
		{
			if(this.fontScale != value)
			{
				this.fontScale = value;
				this.NotifyPropertyChanged("FontScale");
			}
		}
	}
	
	public UIFont.FontSpacing FontSpacing
	{
		get
		{
			return this.fontSpacing;
		}
		set
		{
			if(this.fontSpacing != value)
			{
				this.fontSpacing = value;
				this.NotifyPropertyChanged("FontSpacing");
			}
		}
	}
	
	public bool Decompose
	{
		get
		{
			return this.decompose;
		}
		set
		{
			if(this.decompose != value)
			{
				this.decompose = value;
				this.NotifyPropertyChanged("Decompose");
			}
		}
	}
	
	public bool CastShadows
	{
		get
		{
			return this.castShadows;
		}
		set
		{
			if(this.castShadows != value)
			{
				this.castShadows = value;
				this.NotifyPropertyChanged("CastShadows");
			}
		}
	}
	
	public bool ReceiveShadows
	{
		get
		{
			return this.receiveShadows;
		}
		set
		{
			if(this.receiveShadows != value)
			{
				this.receiveShadows = value;
				this.NotifyPropertyChanged("ReceiveShadows");
			}
		}
	}
	
	public int BatchingGroup
	{
		get
		{
			return this.batchingGroup;
		}
		set
		{
			if (this.batchingGroup != value)
			{
				// Leaving a batched group for an unbatched one: copy the manager's material first,
				// then release it, so the renderer never holds a released material and the copy
				// becomes this component's to destroy.
				if (UIMaterialManager.ShouldBatch(this.batchingGroup) && !UIMaterialManager.ShouldBatch(value) && this.sharedMaterial)
				{
					Material batchedMaterial = this.sharedMaterial;
					this.sharedMaterial = new Material(batchedMaterial);
					UIMaterialManager.Instance.ReleaseSharedMaterial(batchedMaterial, true);
					MeshRenderer textRenderer = this.GetComponent<MeshRenderer>();
					if (textRenderer)
					{
						textRenderer.sharedMaterial = this.sharedMaterial;
					}
				}
				
				// Stored before the check below, so ShouldBatch and ModifySharedMaterial see the
				// new group.
				this.batchingGroup = value;
				
				MeshRenderer meshRenderer = this.GetComponent<MeshRenderer>();
				
				if(meshRenderer && meshRenderer.sharedMaterial)
				{
					if (UIMaterialManager.ShouldBatch(this.batchingGroup))
					{
						this.sharedMaterial = UIMaterialManager.Instance.ModifySharedMaterial(this.sharedMaterial, this.batchingGroup, this.fontColour);
						meshRenderer.sharedMaterial = this.sharedMaterial;
					}
					
					meshRenderer.sharedMaterial.color = fontColour; 
				}
				
				NotifyPropertyChanged("BatchingGroup");
			}
		}
	}

	public Vector2 LastCharacterExtents
	{
		get
		{
			float h = 0f;
			float w = 0f;

			foreach (var info in lineInfo)
			{
				w = info.width;
				h += info.height;
			}

			return new Vector2(w, h);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		
		// Property flags
		if((propertyChangedSubscriberFlags & PropertyChangedSubscriberFlags.UITextBlock) == 0)
		{
			// This block runs only while the UITextBlock bit is missing from
			// propertyChangedSubscriberFlags, and the bit is set after the last registration. Each
			// lambda gets the changed instance as x, so the registration is shared but acts per
			// instance.
			new PropertyChangedSubscriber<UITextBlock>("Text").Do(x => x.Invalidate(InvalidateFlags.RequiresArrange | InvalidateFlags.RequiresMesh | InvalidateFlags.Render));
			// Text has a second subscriber because BuildMesh indexes the per-character arrays by
			// slot, and they must match the new text length.
			new PropertyChangedSubscriber<UITextBlock>("Text").Do(x => x.AllocateTextArrays());
			new PropertyChangedSubscriber<UITextBlock>("TextManagerMessage").Do(x => x.UpdateTextFromManager());
			new PropertyChangedSubscriber<UITextBlock>("SingleLine").Do(x => x.Invalidate(InvalidateFlags.RequiresArrange | InvalidateFlags.RequiresMesh | InvalidateFlags.Render));
			new PropertyChangedSubscriber<UITextBlock>("ScaleToFit").Do(x => x.Invalidate(InvalidateFlags.RequiresArrange | InvalidateFlags.RequiresMesh | InvalidateFlags.Render));
			new PropertyChangedSubscriber<UITextBlock>("VerticalPack").Do(x => x.Invalidate(InvalidateFlags.RequiresArrange | InvalidateFlags.RequiresMesh | InvalidateFlags.Render));
			new PropertyChangedSubscriber<UITextBlock>("VerticalPackSpacing").Do(x => x.Invalidate(InvalidateFlags.RequiresArrange | InvalidateFlags.RequiresMesh | InvalidateFlags.Render));
			new PropertyChangedSubscriber<UITextBlock>("TextHorizontalAlignment").Do(x => x.Invalidate(InvalidateFlags.RequiresArrange | InvalidateFlags.RequiresMesh | InvalidateFlags.Render));
			new PropertyChangedSubscriber<UITextBlock>("TextVerticalAlignment").Do(x => x.Invalidate(InvalidateFlags.RequiresArrange | InvalidateFlags.RequiresMesh | InvalidateFlags.Render));
			new PropertyChangedSubscriber<UITextBlock>("TextOrientation").Do(x => x.Invalidate(InvalidateFlags.RequiresArrange | InvalidateFlags.RequiresMesh | InvalidateFlags.Render));
			new PropertyChangedSubscriber<UITextBlock>("FontStyle").Do(x => x.Invalidate(InvalidateFlags.RequiresArrange | InvalidateFlags.RequiresMesh | InvalidateFlags.Render));
			// A style change also reruns Initialise, so mesh components exist and the renderer
			// takes the new font's shader keywords and colour.
			new PropertyChangedSubscriber<UITextBlock>("FontStyle").Do(x => x.Initialise());
			// The three colour properties only push shader colours through OnFontColorChanged. No
			// re-layout is requested.
			new PropertyChangedSubscriber<UITextBlock>("FontColour").Do(x => x.OnFontColorChanged());
			new PropertyChangedSubscriber<UITextBlock>("FontSecondaryColour").Do(x => x.OnFontColorChanged());
			new PropertyChangedSubscriber<UITextBlock>("FontTertiaryColour").Do(x => x.OnFontColorChanged());
			new PropertyChangedSubscriber<UITextBlock>("FontScale").Do(x => x.Invalidate(InvalidateFlags.RequiresArrange | InvalidateFlags.RequiresMesh | InvalidateFlags.Render));
			new PropertyChangedSubscriber<UITextBlock>("FontSpacing").Do(x => x.Invalidate(InvalidateFlags.RequiresArrange | InvalidateFlags.RequiresMesh | InvalidateFlags.Render));
			// Shadow flags go to handlers outside this file, which receive the current property
			// value.
			new PropertyChangedSubscriber<UITextBlock>("CastShadows").Do(x => x.OnCastShadowsChanged(x.CastShadows));
			new PropertyChangedSubscriber<UITextBlock>("ReceiveShadows").Do(x => x.OnReceiveShadowsChanged(x.ReceiveShadows));
			
			propertyChangedSubscriberFlags |= PropertyChangedSubscriberFlags.UITextBlock;
		}
		
		// Runs after the subscribers exist, so a Text change made by UpdateTextFromManager inside
		// Initialise is already handled.
		Initialise();

		// On a global font change, layout is redone from measure onwards and the material is
		// rebuilt from the font's current FontMaterial.
		this.fontChangedDelegate = new EventSet.EventDelegate((obj, args) =>
		                                                       {
			Invalidate(InvalidateFlags.RequiresMeasure | InvalidateFlags.RequiresArrange | InvalidateFlags.RequiresMesh | InvalidateFlags.Render);

			UIFont font = this.fontStyle != null ? this.fontStyle.font : null;

			if (font != null)
			{
				// The old material is disposed the way it was acquired, under the current batching
				// group, before a new one is retained or copied.
				if (this.sharedMaterial)
				{
					if (UIMaterialManager.ShouldBatch(this.batchingGroup))
					{
						UIMaterialManager.Instance.ReleaseSharedMaterial(this.sharedMaterial, true);
					}
					else
					{
						GameObject.Destroy(sharedMaterial);
					}

					this.sharedMaterial = null;
				}
				
				if (UIMaterialManager.ShouldBatch(this.batchingGroup))
				{
					this.sharedMaterial = UIMaterialManager.RetainSharedMaterial(font.FontMaterial, this.batchingGroup, this.fontColour);
				}
				else
				{
					this.sharedMaterial = new Material(font.FontMaterial);
				}
				
				this.meshRenderer.sharedMaterial = sharedMaterial;
				this.meshRenderer.sharedMaterial.shaderKeywords = font.FontMaterial.shaderKeywords;
				this.meshRenderer.sharedMaterial.color = this.fontColour;
			}
		});

		// Listener is removed in OnDestroy with the same delegate.
		EventManager.AddListener("FontChanged", this.fontChangedDelegate);
	}

	protected override void OnDestroy()
	{
		// Unsubscribing first keeps a later FontChanged event from reaching a destroyed component.
		EventManager.RemoveListener("FontChanged", this.fontChangedDelegate);

		if (sharedMesh)
		{
			GameObject.Destroy(sharedMesh);
		}

		if (this.sharedMaterial)
		{
			if (UIMaterialManager.ShouldBatch(this.batchingGroup))
			{
				// The release is skipped when UIMaterialManager.ValidInstance reports false, so no
				// manager call is made without an instance.
				if (UIMaterialManager.ValidInstance())
				{
					UIMaterialManager.Instance.ReleaseSharedMaterial(this.sharedMaterial, true);
				}
			}
			else
			{
				GameObject.Destroy(this.sharedMaterial);
			}
		}

		base.OnDestroy();
	}
	
	/// <summary>
	///  Initialise component.
	/// </summary>
	public void Initialise()
	{
		// With no font, only the text sync and array allocation at the end run. Mesh, filter,
		// renderer and material are created only when a font exists.
		UIFont font = this.fontStyle != null ? this.fontStyle.font : null;

		if (font != null)
		{
			// Each component is created or looked up only when its field is still empty, so
			// repeated calls from BuildMesh or a style change reuse what exists.
			if (this.sharedMesh == null)
			{
				sharedMesh = new Mesh();
				sharedMesh.MarkDynamic();
			}
			
			if (this.meshFilter == null)
			{
				this.meshFilter = this.gameObject.GetComponent<MeshFilter>();
				
				if(this.meshFilter == null)
				{
					this.meshFilter = this.gameObject.AddComponent<MeshFilter>();
				}
			}
			
			if (this.meshRenderer == null)
			{
				this.meshRenderer = this.gameObject.GetComponent<MeshRenderer>();
				
				if(this.meshRenderer == null)
				{
					this.meshRenderer = this.gameObject.AddComponent<MeshRenderer>();
				}
				
				if(this.meshRenderer)
				{
					// Shadow flags are copied only when the renderer is first found or added.
					// Later changes go through the CastShadows and ReceiveShadows subscribers.
					this.meshRenderer.castShadows = this.castShadows;
					this.meshRenderer.receiveShadows = this.receiveShadows;
				}
			}
			
			if (this.meshRenderer)
			{
				updateRendererEnabled = true;

				// The font is initialised when its material or info is missing or its character
				// map is empty, before FontMaterial is read below.
				if (font.FontMaterial == null || font.FontInfo == null || font.FontInfo.characterMap.Count == 0)
				{
					font.Init(UIManager.Definition);
				}

				// An existing material is kept as it is. Only the shader keywords and colour are
				// refreshed from the current font.
				if (this.sharedMaterial == null)
				{
					if (UIMaterialManager.ShouldBatch(this.batchingGroup))
					{
						this.sharedMaterial = UIMaterialManager.RetainSharedMaterial(font.FontMaterial, this.batchingGroup, this.fontColour);
					}
					else
					{
						this.sharedMaterial = new Material(font.FontMaterial);
					}
				}
				
				this.meshRenderer.sharedMaterial = sharedMaterial;
				this.meshRenderer.sharedMaterial.shaderKeywords = font.FontMaterial.shaderKeywords;
				this.meshRenderer.sharedMaterial.color = this.fontColour;
			}
		
			if (this.meshFilter)
			{
				this.meshFilter.sharedMesh = this.sharedMesh;
			}
		}

		// The manager text may set Text, which already reallocates through its subscriber. The
		// explicit allocation covers the case where no message applies.
		UpdateTextFromManager();
		AllocateTextArrays();
	}
	
	/// <summary>
	///  Reallocates all text arrays to the length of the text being displayed.
	/// </summary>
	private void AllocateTextArrays()
	{
		// Sized by the raw text length, tag characters included. Slots left over after rendering
		// are zeroed at the end of BuildMesh.
		this.vertices = new Vector4[this.text.Length];
		this.uvs = new Vector4[this.text.Length];
		this.colours = new Color[this.text.Length];
		this.flipped = new bool[this.text.Length];
		
		if(this.fontStyle != null)
		{
			UIFont font = this.fontStyle.font;
			
			// For dynamic fonts, glyphs missing from the texture are requested as soon as the text
			// changes.
			if (font != null && font.DynamicFont)
			{
				ProcessDynamicFontCharacters(this.text);
			}
		}
	}
	
	/// <summary>
	/// Appends every character without glyph information to the font's requestString, skipping
	/// newline, carriage return and tab. It then calls RequestCharactersInTexture once if anything
	/// was added. Tags are not parsed here, so their characters are checked like any other.
	/// </summary>
	private void ProcessDynamicFontCharacters(string text)
	{
		UIFont.CharInformation charInfo = null;
		UIFont font = this.fontStyle.font;
		bool textureChanged = false;
		
		if(font.FontInfo != null)
		{
			for(int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				
				switch (c)
				{
				case '\n':
				case '\r':
				case '\t':
					break;
					
				default:
					if (font.GetCharacterInformation(c, out charInfo) == false)
					{
						font.FontInfo.requestString.Append(c);
						textureChanged = true;
					}
					
					break;
				}
			}			
		}
		
		// if the texture has changed request new dynamic font characters
		if(textureChanged)
		{
			font.RequestCharactersInTexture();
		}
	}
	
	private void UpdateTextFromManager()
	{
		// An empty key or an empty looked-up message leaves Text untouched, so the current text
		// stays.
		if (this.textManagerMessage != string.Empty)
		{
			string message = TextManager.Msg(this.textManagerMessage);
			
			if (message != string.Empty)
			{
				UIFont.ValidateString(ref message);
				
				// The event allows for custom message formatting from classes that are bound to the message produced
				if (this.onFormatTextEvent != null)
				{
					// The formatter's result goes through the Text setter, which validates it
					// again and notifies only if it differs.
					this.Text = onFormatTextEvent(this.textManagerMessage, message);
				}
				else
				{
					this.Text = message;
				}
				
			}
		}
	}

	/// <summary>
	/// Splits text into lineInfo entries. It walks characters with GetCharacter, which skips tags
	/// without touching colours, summing scaled widths. It remembers the last allowed cut: the
	/// character before a word's first trailing space, or a language-specific break point. When the
	/// line gets too wide, it emits up to that cut and restarts after it. A word with no earlier
	/// cut on its line is never broken and may overflow.
	/// </summary>
	private void UpdateLineInfo(float constraintWidth, float constraintHeight)
	{
		UIFont font = this.fontStyle != null ? this.fontStyle.font : null;

		if (font != null)
		{
			this.lineInfo.Clear();

			if (font.FontMaterial == null || font.FontInfo == null)
			{
				font.Init(UIManager.Definition);
			}

			// Cache for later checks
			int words = 0;
			// Index into text, not a word counter. The wrap branch rewinds it.
			int currentWord = 0;
			// Inclusive end index of the line if it were cut now. cutWidth holds the line width at
			// that point.
			int cutIndex = 0;
			float cutWidth = 0f;
			float wordWidth = 0f;
			float lineWidth = 0f;
			float height = font.FontInfo.lineHeight;
			int startIndex = 0;
			// True while the walk is inside a run of spaces, or at the start. A space after a word
			// records a cut only when this is false.
			bool lineBreak = true;
			// True until the first cut on the current line is found. Wrapping is suppressed while
			// it is true.
			bool newLine = true;
			
			char prevCharacter = '\0';

			bool specialLineBreak = HasSpecialCaseForLineBreaks(); // specific css for line breaks
			bool lineBreakAllowed = false;

			calculatedScale = (this.fontScale * UIManager.ScaleAdjust) * font.ScaleAdjustment;
			// Line height uses the same scale as character widths. Scale-to-fit may shrink both
			// further below.
			height *= (this.fontScale * UIManager.ScaleAdjust) * font.ScaleAdjustment;

			float endAdjust = 0f;

			// Loop each character
			for(currentWord = 0; currentWord < this.text.Length; currentWord++)
			{
				// Get next character
				char c = GetCharacter(ref currentWord, null);
				
				// A zero character means a tag ended the text. It is neither measured nor cut, and
				// it resets prevCharacter.
				if (c != 0)
				{
					// In a CJK language, a break point before c is recorded whenever CanLineBreak
					// allows it. lineBreakAllowed makes the next line begin at c itself instead of
					// skipping a character.
					if (specialLineBreak && currentWord > startIndex && CanLineBreak(c, prevCharacter))
					{
						cutIndex = currentWord - 1;
						cutWidth = lineWidth;
						newLine = false;
						lineBreakAllowed = true;
					}

					// Line breaks and new lines
					if (c == ' ' || c == '\n')
					{
						// Should this be a line break?
						if (lineBreak == false)
						{
							// Only the first space after a word records a cut and counts a word.
							// Further spaces keep lineBreak true, so the cut stays at the end of
							// that word.
							cutIndex = currentWord - 1;
							cutWidth = lineWidth;
							newLine = false;
							lineBreakAllowed = false;
							words += 1;
						}
							
						// Yes its a break
						lineBreak = true;
						
						// Is this a new line?
						if (c == '\n')
						{
							// A newline closes the line at the last cut. For "ab\n" that is index
							// 1. For a blank line in "a\n\n", cutIndex is still zero after the
							// reset, so the line gets endIndex below startIndex and is empty.
							AddLineInfo(startIndex, cutIndex, words, lineWidth + EndAdjust(startIndex, cutIndex), height);
							newLine = true;
							words = 0;
							wordWidth = 0f;
							cutIndex = 0;
							cutWidth = 0f;
							lineWidth = 0f;
							// The next line starts after the newline. The newline adds no width
							// because of the continue.
							startIndex = currentWord + 1;
							prevCharacter = '\0';
							lineBreakAllowed = false;
							continue;
						}
					}
					else
					{
						// No its not a line break, capture the word width
						if (lineBreak)
						{
							wordWidth = 0f;
						}
						
						// Its no longer a line break
						lineBreak = false;
					}
					
					// Get the char width
					float width = font.CharacterWidth(c, prevCharacter, this.fontSpacing, currentWord == startIndex) * calculatedScale;
					
					if (lineBreak == false)
					{
						wordWidth += width;
					}

					lineWidth += width;

					// Recomputed for the line so far, so the wrap test allows for the overhang of
					// the current last glyph.
					endAdjust = EndAdjust(startIndex, currentWord);

					// Wrap when the line is too wide and we are not a single line
					if (!singleLine && (lineWidth + endAdjust) > (constraintWidth + 0.01f) && newLine == false)
					{
						lineWidth = cutWidth;
						AddLineInfo(startIndex, cutIndex, words, lineWidth + endAdjust, height);
						currentWord = cutIndex + 1;
						newLine = true;
						words = 0;
						wordWidth = 0f;
						cutIndex = 0;
						cutWidth = 0f;
						lineWidth = 0f;
						// A space cut skips the character after cutIndex, which is the space. A
						// language cut keeps it, because that character starts the new line.
						startIndex = lineBreakAllowed ? currentWord : currentWord + 1;
						// Set one before startIndex because the for-loop increment runs right
						// after the continue.
						currentWord = startIndex - 1;
						prevCharacter = '\0';
						endAdjust = 0f;
						lineBreakAllowed = false;
						continue;
					}						
				}
				
				prevCharacter = c;
			}
			
			if (singleLine && this.scaleToFit != ScaleToFitType.None)
			{
				bool should = false;
				// The fit is computed on the raw width; the final AddLineInfo adds the overhang
				// back.
				lineWidth -= endAdjust;

				switch (scaleToFit)
				{
				case ScaleToFitType.Both:
					should = true;
					break;
					
				case ScaleToFitType.Down:
					if (lineWidth > constraintWidth || height > constraintHeight)
					{
						should = true;
					}
					break;
					
				case ScaleToFitType.Up:
					if (lineWidth < constraintWidth && height < constraintHeight)
					{
						should = true;
					}
						
					break;
				}
				
				if (should)
				{
					// Both ratios are taken and the smaller wins. A 400×20 line in a 200×40 box
					// with Down gives 0.5 against 2, so scale, width and height halve to 200×10.
					float scale1 = constraintWidth / lineWidth;
					float scale2 = constraintHeight / height;
					
					if (scale1 < scale2)
					{
						calculatedScale *= scale1;
						lineWidth *= scale1;
						height *= scale1;
					}
					else
					{
						calculatedScale *= scale2;
						lineWidth *= scale2;
						height *= scale2;
					}
				}
			}
			
			// After the loop currentWord equals text.Length, so the last line ends at the final
			// character. The word count is bumped once for the last word. Empty text produces one
			// line from 0 to -1 at plain line height.
			AddLineInfo(startIndex, currentWord-1, ++words, lineWidth + endAdjust, height);
		}
	}

	/// <summary>
	/// Only with Native spacing: the last glyph's (w - advanceX + offsetX) minus the same for the
	/// first glyph, times calculatedScale. For example last 10, 8, 1 gives 3 and first 9, 9, 0
	/// gives 0, so at scale 2 the result is 6. Single-character, empty or out-of-range spans give
	/// zero.
	/// </summary>
	private float EndAdjust(int startIndex, int endIndex)
	{
		UIFont font = this.fontStyle != null ? this.fontStyle.font : null;
		float endAdjust = 0f;

		if (font != null && endIndex >= 0)
		{
			if (startIndex < endIndex && endIndex < text.Length)
			{
				char last = this.text[endIndex];
				char first = this.text[startIndex];

				if (this.fontSpacing == UIFont.FontSpacing.Native)
				{
					UIFont.CharInformation info;

					if (font.GetCharacterInformation(last, out info))
					{
						endAdjust = (info.w - info.advanceX + info.offsetX) * calculatedScale;
					}

					if (font.GetCharacterInformation(first, out info))
					{
						endAdjust -= (info.w - info.advanceX + info.offsetX) * calculatedScale;
					}
				}
			}
		}

		return endAdjust;
	}

	private void AddLineInfo(int _startIndex, int _endIndex, int _words, float _width, float _height)
	{
		UIFont font = this.fontStyle != null ? this.fontStyle.font : null;
		// Positive infinity means no glyph was measured. It is tested below to decide whether
		// vertical pack applied.
		float offset = float.PositiveInfinity;

		if (font != null && _endIndex >= 0)
		{
			// Vertical pack replaces the line height with the span between the lowest offsetY and
			// the highest offsetY plus h on the line. For offsets 2 and 5 with heights 10 and 4,
			// the span is 12 - 2 = 10 before spacing and scale, and yAdjust is -2.
			if (this.verticalPack)
			{
				float max = 0f;
				
				for (int i = _startIndex; i <= _endIndex; i++)
				{
					char c = this.text[i];
					UIFont.CharInformation info;
					
					if (font.GetCharacterInformation(c, out info))
					{
						float a = info.offsetY;
						offset = Mathf.Min(offset, a);
						max = Mathf.Max(max, (info.h + a));
					}
				}
				
				if (offset != float.PositiveInfinity)
				{
					_height = (max - offset + UIUtility.AdjustForDefinition(verticalPackSpacing)) * this.calculatedScale;
				}
			}
			else
			{
				// Without packing, the spacing is simply added to the font line height. Lines with
				// endIndex below zero skip both branches and keep the plain height.
				_height += UIUtility.AdjustForDefinition(verticalPackSpacing) * this.calculatedScale;
			}
		}

		TextLineInfo info2 = new TextLineInfo();
		info2.startIndex = _startIndex;
		info2.endIndex = _endIndex;
		info2.words = _words;
		info2.width = _width;
		info2.height = _height;
		info2.yAdjust = offset != float.PositiveInfinity ? -offset : 0f;
		
		this.lineInfo.Add(info2);
	}
	
	/// <summary>
	/// Rebuilds line layout for the given size and returns the widest line by the summed line
	/// heights, swapped for sideways orientations. In the arrange pass while playing with decompose
	/// on, it also rebuilds the child text blocks.
	/// </summary>
	private Size CalculateRequiredSize(Size constraintSize, bool inArrange)
	{
		Size required = Size.Zero;

		if (this.textOrientation == TextOrientationType.Left || this.textOrientation == TextOrientationType.Right)
		{
			// Sideways text wraps against the available height, and the height becomes the fitting
			// limit.
			UpdateLineInfo(constraintSize.height, constraintSize.width);
		}
		else
		{
			UpdateLineInfo(constraintSize.width, constraintSize.height);
		}

		// Create StackPanel for decomposed text
		if (Application.isPlaying && this.decompose && inArrange)
		{
			if (this.decomposedStackPanel == null)
			{
				GameObject go = new GameObject("StackPanel");
				this.decomposedStackPanel = go.AddComponent<UIStackPanel>();
				this.decomposedStackPanel.Parent = this;
				this.decomposedStackPanel.transform.parent = this.transform;
			}
			else
			{
				// Kill UITextBlock children
				for (int i = 0, in_maxchild = this.decomposedStackPanel.Children.Count; i < in_maxchild; i++)
				{
					this.decomposedStackPanel.DestroyChild(this.decomposedStackPanel.Children[0]);
				}
			}
			
			// The panel takes the full constraint size, not the measured text size.
			this.decomposedStackPanel.Width = constraintSize.width;
			this.decomposedStackPanel.Height = constraintSize.height;
		}

		foreach (TextLineInfo info in lineInfo)
		{
			// Create line decomposed version
			if (Application.isPlaying && this.decompose && inArrange)
			{
				// Create decompose 
				GameObject go = new GameObject("Decompsed UIText");
				
				if (go != null)
				{
					Helper.SetLayer(go, this.gameObject.layer, false);
					
					UITextBlock textBlock = go.AddComponent<UITextBlock>();
					
					if (textBlock != null)
					{
						// Each child copies alignment, orientation, style, colours, scale and
						// spacing. It does not copy single-line, scale-to-fit, vertical pack or
						// decompose settings.
						textBlock.HorizontalAlignment = this.HorizontalAlignment;
						textBlock.VerticalAlignment = this.VerticalAlignment;
						textBlock.TextHorizontalAlignment = this.TextHorizontalAlignment;
						textBlock.TextVerticalAlignment = this.TextVerticalAlignment;
						textBlock.TextOrientation = this.TextOrientation;
						textBlock.FontStyle = this.FontStyle;
						textBlock.FontColour = this.FontColour;
						textBlock.FontSecondaryColour = this.FontSecondaryColour;
						textBlock.FontTertiaryColour = this.FontTertiaryColour;
						textBlock.FontScale = this.FontScale;
						textBlock.FontSpacing = this.FontSpacing;
						
						// Substring length is inclusive: start 4 and end 6 give 3 characters.
						// Empty lines leave the child's text empty.
						if (info.endIndex >= info.startIndex)
						{
							textBlock.Text = this.text.Substring(info.startIndex, (1 + info.endIndex) - info.startIndex);
						}

						// Keep track of children on stack panel
						this.decomposedStackPanel.AddChild(textBlock);
					}
				}
			}

			required.width = Mathf.Max(required.width, info.width);
			required.height += info.height;
		}

		// Sideways layouts measured width along the text, so the axes are swapped back to element
		// space.
		switch (this.textOrientation)
		{
		case TextOrientationType.Left:
		case TextOrientationType.Right:
			var w = required.width;
			required.width = required.height;
			required.height = w;
			break;
		}
		
		return required;
	}

	/// <summary>
	/// Returns the character at i, first skipping any run of colour tags that starts there and
	/// advancing i past them. With no line info, the search stops at the end of the text and
	/// colours are ignored. With a line, it stops at the line's last index and pushes or pops
	/// colourStack.
	/// </summary>
	private char GetCharacter(ref int i, TextLineInfo info)
	{
		// Skip colour tags such as <#RRGGBB>, <#AARRGGBB> and </>
		char character = this.text[i];
		int lastCharacter;

		while (character == '<')
		{
			if (info == null)
			{
				// Layout calls pass null and may look to the end of the text.
				lastCharacter = this.text.Length - 1;
			}
			else
			{
				lastCharacter = info.endIndex;
			}

			if (i < lastCharacter)
			{
				bool hit = false;
				char cc = this.text[i + 1];

				// The fullwidth number sign is accepted as well as '#'.
				if (cc == '#' || cc == '＃')
				{
					for (int ii = i + 2; ii <= lastCharacter; ii++)
					{
						if (this.text[ii] == '>')
						{
							if (info != null)
							{
								try
								{
									// Six hex digits give an opaque colour and eight put alpha in
									// the top byte. For example "FF0000" gives red with alpha 1,
									// and "80FF0000" gives red with alpha 128/255.
									uint n = uint.Parse(this.text.Substring(i + 2, ii - (i + 2)), System.Globalization.NumberStyles.HexNumber);
									Color c;
									c = new Color();
									
									if (ii - (i + 2) == 8)
									{
										c.a = (float)((n >> 24) & 0xff) / 255;
									}
									else
									{
										c.a = 1f;
									}
									
									c.r = (float)((n >> 16) & 0xff) / 255;
									c.g = (float)((n >> 8) & 0xff) / 255;
									c.b = (float)((n >> 0) & 0xff) / 255;
									
									this.colourStack.Push(c);
								}
								catch { this.colourStack.Push(this.colourStack.Count > 0 ? this.colourStack.Peek() : Color.white); }
							}
							
							hit = true;
							break;
						}
					}
					
					// A tag with no closing '>' in range is not a tag, and '<' is returned as a
					// visible character.
					if (!hit)
					{
						return character;
					}
				}
				else if (cc == '/')
				{
					for (int ii = i + 2; ii <= lastCharacter; ii++)
					{
						if (this.text[ii] == '>')
						{
							if (info != null)
							{
								try
								{
									// Popping an empty stack throws, and the exception is
									// swallowed, so extra closing tags are ignored.
									this.colourStack.Pop();

								}
								catch {}
							}
							
							hit = true;
							break;
						}
					}
					
					if (!hit)
					{
						return character;
					}
				}
				else
				{
					// '<' followed by anything else is an ordinary character.
					break;
				}

				if (hit)
				{
					i += 1;
					character = this.text[i];
			
					// Moves i to the character after the tag's '>'. If that character is another
					// '<', the while loop consumes the next tag too.
					for (int ii = i; ii <= lastCharacter; ii++)
					{
						if (this.text[ii] == '>')
						{
							if (ii < lastCharacter)
							{
								character = this.text[ii+1];
								i = (ii + 1);
							}
							else
							{
								// A tag ending at the last allowed index leaves nothing to draw,
								// so '\0' is returned with i on the '>'. Callers treat zero as no
								// glyph.
								character = '\0';
								i = ii;
							}
					
							break;
						}
					}
				}
			}
			else
			{
				// '<' at the very last index cannot open a tag and is returned as is.
				break;
			}
		}
		
		return character;
	}
	
	/// <summary>
	/// With a decomposed panel, its children and then the panel are destroyed. Without one, every
	/// child GameObject of this transform is destroyed; GameObject.Destroy is deferred to the end
	/// of the frame, so childCount holds during the loop.
	/// </summary>
	private void DestroyDecomposedStackPanel()
	{
		if (this.decomposedStackPanel)
		{
			// Get rid of children
			for (int i = 0, in_maxchild = this.decomposedStackPanel.Children.Count; i < in_maxchild; i++)
			{
				this.decomposedStackPanel.DestroyChild(this.decomposedStackPanel.Children[0]);
			}
			
			this.DestroyChild(this.decomposedStackPanel);
			this.decomposedStackPanel = null;
		}
		else
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				GameObject.Destroy(child.gameObject);
			}
		}
	}
	
	protected override Size MeasureOverride(Size constraintSize)
	{
		// Measuring passes false, so child line blocks are never created here, only in arrange.
		Size required = this.CalculateRequiredSize(constraintSize, false);
		
		// Measure stack panel
		if (this.decompose && this.decomposedStackPanel)
		{
			this.decomposedStackPanel.Measure(constraintSize);
		}
		
		return required;
	}
	
	/// <summary>
	/// Relays out at the arranged size, takes the full size on stretched axes, then clamps to it. A
	/// 300×40 need in 200×100 gives 200×40, or 200×100 with vertical stretch.
	/// </summary>
	protected override Size ArrangeOverride(Size arrangeSize)
	{		
		Size required = this.CalculateRequiredSize(arrangeSize, true);
		
		if (this.horizontalAlignment == HorizontalAlignmentType.Stretch)
		{
			required.width = arrangeSize.width;
		}
		
		if (this.verticalAlignment == VerticalAlignmentType.Stretch)
		{
			required.height = arrangeSize.height;
		}
		
		required.width = Mathf.Min(arrangeSize.width, required.width);
		required.height = Mathf.Min(arrangeSize.height, required.height);

		// Arrange stack panel
		if (this.decompose && this.decomposedStackPanel)
		{
			Rect rectArrangeStackPanel = new Rect(0f, 0f, arrangeSize.width, arrangeSize.height);
			this.decomposedStackPanel.Arrange(rectArrangeStackPanel);
		}

		return required;
	}
	
	protected override void RenderOverride()
	{
		// Applies hierarchy visibility to the renderer once after each Initialise.
		if (updateRendererEnabled && this.meshRenderer)
		{
			this.meshRenderer.enabled = GetIsVisibleInHierarchy();
			updateRendererEnabled = false;
		}

		// Child line blocks are forced to re-render each time this block renders.
		if (this.decompose && this.decomposedStackPanel)
		{
			this.decomposedStackPanel.Invalidate(InvalidateFlags.Render);
			this.decomposedStackPanel.Render(false);
		}
	}
	
	private void OnFontColorChanged()
	{
		if (this.meshRenderer)
		{
			// Colours are halved component-wise, alpha included, so white becomes (0.5, 0.5, 0.5,
			// 0.5). The property names are those of the font material's shader.
			this.meshRenderer.sharedMaterial.SetColor("_TintColor", this.fontColour * 0.5f);
			
			if (this.meshRenderer.sharedMaterial.HasProperty("_OutlineColor"))
			{
				this.meshRenderer.sharedMaterial.SetColor("_OutlineColor", this.fontSecondaryColour * 0.5f);
			}
			
			if (this.meshRenderer.sharedMaterial.HasProperty("_ShadowColor"))
			{
				// With no outline on the shader, the shadow takes the secondary colour. With an
				// outline, the outline takes the secondary colour and the shadow takes the
				// tertiary colour.
				if (!this.meshRenderer.sharedMaterial.HasProperty("_OutlineColor"))
				{
					this.meshRenderer.sharedMaterial.SetColor("_ShadowColor", this.fontSecondaryColour * 0.5f);
				}
				else
				{
					this.meshRenderer.sharedMaterial.SetColor("_ShadowColor", this.fontTertiaryColour * 0.5f);
				}
			}
		}
	}
	
	protected override void BuildMesh(UIClipper.ClipStatus clipStatus)
	{
		// Decomposed text is drawn by the child blocks, so this mesh is emptied and nothing else
		// is built.
		if (this.decompose && this.decomposedStackPanel)
		{
			if (this.sharedMesh != null)
			{
				this.sharedMesh.Clear();
			}
			return;
		}
		
		UIFont font = this.fontStyle != null ? this.fontStyle.font : null;
		
		if (font != null)
		{
			// Fully clipped text skips glyph placement. The mesh is still cleared below, so
			// nothing is drawn.
			if (clipStatus != UIClipper.ClipStatus.Total)
			{
				float offset = 0f;
				float totalHeight = 0f;
				int i = 0;
				
				colourStack.Clear();
				// Reset on every build with a white base, so tags from an earlier build cannot
				// leak in and untagged text is white.
				colourStack.Push(Color.white);
				
				if (!this.sharedMesh)
				{
					this.Initialise();
				}				
									    
			    if(font.FontMaterial == null)
			    {
					font.Init(UIManager.Definition);
				}
				
				// Shader colours are pushed again on every build, in case the material was
				// replaced since the last colour change.
				this.OnFontColorChanged();
			    
			    // The summed height of all lines positions the block for Center and Bottom
			    // vertical alignment.
			    foreach(TextLineInfo info in this.lineInfo)
			    {
					totalHeight += info.height;
				}

				switch (this.textOrientation)
				{
				case TextOrientationType.Normal:
					foreach(TextLineInfo info in this.lineInfo)
					{
						// Starts at the pivot-relative top-left in a y-down frame. Pivot (0.5,
						// 0.5) on a 200×100 render size gives (-100, -50). The y sign is flipped
						// when the mesh is written.
						Vector2 position = new Vector2(-renderTransform.pivot.x * _renderSize.width, -renderTransform.pivot.y * _renderSize.height);
						
						char previousCharacter = '\0';
						float stretch = 0f;
						
						switch (this.textHorizontalAlignment)
						{
						case TextHorizontalAlignmentType.Left:
							position.x += 0f;
							break;

						case TextHorizontalAlignmentType.Center:
							// Centres the line in the leftover width: a 120-wide line in 200 moves
							// by 40.
							position.x += (_renderSize.width - info.width) / 2f;
							break;

						case TextHorizontalAlignmentType.Right:
							position.x += (_renderSize.width - info.width);
							break;

						case TextHorizontalAlignmentType.Justify:
							position.x += 0f;

							if (info.words > 1)
							{
								// A 200-wide render with a 170-wide line of 4 words adds 10 after
								// each space.
								stretch = (_renderSize.width - info.width) / (float)(info.words - 1);
							}
							break;
						}
						
						switch (this.textVerticalAlignment)
						{
						case TextVerticalAlignmentType.Top:
							position.y += offset;
							break;
							
						case TextVerticalAlignmentType.Center:
							position.y += offset + (_renderSize.height - totalHeight) / 2f;
							break;
							
						case TextVerticalAlignmentType.Bottom:
							position.y += offset + (_renderSize.height - totalHeight);
							break;
						}

						if (this.verticalPack)
						{
							// Vertical pack shifts the line by the negated minimum glyph offset,
							// so its tightest ink sits at the line top.
							position.y += info.yAdjust;
						}

						// GetCharacter may move charIndex past tags. The slot counter i is
						// separate and advances only for non-zero characters, so tag characters
						// take no slot.
						for(int charIndex = info.startIndex; charIndex <= info.endIndex && charIndex < this.text.Length; charIndex++)
						{
							char character = this.GetCharacter(ref charIndex, info);
							
							if(character != 0)
							{
						    	UIFont.CharInformation charInfo;
						    	
						    	if(font.GetCharacterInformation(character, out charInfo))
						    	{
									if(previousCharacter != 0)
									{
										// Kerning applies with Native spacing, or with
										// numeric-only forced spacing after a non-digit. The pair
										// is looked up on the previous glyph's table with the
										// current character.
										if(this.fontSpacing == UIFont.FontSpacing.Native || (this.fontSpacing == UIFont.FontSpacing.ForcedProportionalNumericOnly && !Char.IsDigit(previousCharacter)))
										{
										    int kerning;
										    UIFont.CharInformation previousCharInfo;
											if(font.GetCharacterInformation(previousCharacter, out previousCharInfo) &&
											   previousCharInfo.kerningInfo != null && previousCharInfo.kerningInfo.TryGetValue(this.text[charIndex], out kerning))
											{
												position.x += kerning * calculatedScale;
											}	
										}
									}
									else
									{
										// Move the character so everything stays on screen
										position.x -= charInfo.offsetX * calculatedScale;
									}
									
									// Each slot holds left, top, width and height in this y-down
									// frame, all scaled.
									this.vertices[i].Set(position.x + (charInfo.offsetX * calculatedScale),
									                     position.y + (charInfo.offsetY * calculatedScale),
									                     charInfo.w * calculatedScale,
									                     charInfo.h * calculatedScale);
									
									// Dynamic fonts store V from the bottom edge with a negative
									// height and may mark a glyph as rotated in the atlas. Static
									// fonts take size from the glyph's w and h, and are never
									// flipped.
									if (font.DynamicFont)
									{
										//Dynamic
										this.uvs[i].Set(charInfo.uvX / font.FontInfo.scaleW,
										                (charInfo.uvY + charInfo.uvH) / font.FontInfo.scaleH,
										                charInfo.uvW / font.FontInfo.scaleW,
										                - charInfo.uvH / font.FontInfo.scaleH);
										this.flipped[i] = charInfo.flipped;
									}
									else
									{
										// Static font
										this.uvs[i].Set(charInfo.uvX / font.FontInfo.scaleW,
										                charInfo.uvY / font.FontInfo.scaleH,
										                charInfo.w / font.FontInfo.scaleW,
										                charInfo.h / font.FontInfo.scaleH);
										this.flipped[i] = false;
									}
									
					
									if(colourStack.Count > 0)
									{
										this.colours[i] = colourStack.Peek();
									}
									else
									{
										this.colours[i] = Color.white;
									}

									// Forced proportional spacing advances every glyph by the
									// font's widest character, and numeric-only forced spacing
									// does so for digits only. With maxNumericWidth 12, every
									// digit advances 12 times the scale regardless of its own
									// width.
									if(this.fontSpacing == UIFont.FontSpacing.ForcedProportional)
									{
					    				position.x += font.FontInfo.maxCharacterWidth * calculatedScale;
					    			}
									else if(this.fontSpacing == UIFont.FontSpacing.ForcedProportionalNumericOnly && Char.IsDigit(character))
									{
										position.x += font.FontInfo.maxNumericWidth * calculatedScale;
									}
									else
									{
					    				position.x += charInfo.advanceX * calculatedScale;
									}

									if (character == ' ')
									{
										position.x += stretch;
									}
						    	}

								previousCharacter = character;
					    		i ++;
							}
						}
			    		
			    		// The next line starts below the summed heights of the lines already
			    		// placed.
			    		offset += info.height;
					}

				    break;

				// Text runs down the y axis from the right edge, and lines step leftwards along x.
				// Horizontal alignment works against the render height.
				case TextOrientationType.Right:
					foreach(TextLineInfo info in this.lineInfo)
					{
						Vector2 position = new Vector2(-renderTransform.pivot.x * _renderSize.width, -renderTransform.pivot.y * _renderSize.height);

						char previousCharacter = '\0';
						float stretch = 0f;
						
						position.x += RenderSize.width;

						switch (this.textHorizontalAlignment)
						{
						case TextHorizontalAlignmentType.Left:
							position.y += 0f;
							break;
							
						case TextHorizontalAlignmentType.Center:
							position.y += (_renderSize.height - info.width) / 2f;
							break;
							
						case TextHorizontalAlignmentType.Right:
							position.y += (_renderSize.height - info.width);
							break;
							
						case TextHorizontalAlignmentType.Justify:
							position.y += 0f;
							
							if (info.words > 1)
							{
								stretch = (_renderSize.height - info.width) / (float)(info.words - 1);
							}
							break;
						}
						
						switch (this.textVerticalAlignment)
						{
						case TextVerticalAlignmentType.Top:
							position.x -= offset;
							break;
							
						case TextVerticalAlignmentType.Center:
							position.x -= offset + (_renderSize.width - totalHeight) / 2f;
							break;
							
						case TextVerticalAlignmentType.Bottom:
							position.x -= offset + (_renderSize.width - totalHeight);
							break;
						}

						if (this.verticalPack)
						{
							position.x -= info.yAdjust;
						}

						for(int charIndex = info.startIndex; charIndex <= info.endIndex && charIndex < this.text.Length; charIndex++)
						{
							char character = this.GetCharacter(ref charIndex, info);
							
							if(character != 0)
							{
						    	UIFont.CharInformation charInfo;
						    	
						    	if(font.GetCharacterInformation(character, out charInfo))
						    	{
									if(previousCharacter != 0)
									{
										if(this.fontSpacing == UIFont.FontSpacing.Native || (this.fontSpacing == UIFont.FontSpacing.ForcedProportionalNumericOnly && !Char.IsDigit(previousCharacter)))
										{
										    int kerning;
										    UIFont.CharInformation previousCharInfo;
											if(font.GetCharacterInformation(previousCharacter, out previousCharInfo) &&
											   previousCharInfo.kerningInfo != null && previousCharInfo.kerningInfo.TryGetValue(this.text[charIndex], out kerning))
											{
												position.y += kerning * calculatedScale;								
											}	
										}	
									}
									else
									{
										// Move the character so everything stays on screen
										position.y -= charInfo.offsetX * calculatedScale;
									}
									
									// The width entry is the negative glyph height, so the quad
									// extends leftwards from x, and the glyph's width runs along
									// y.
									this.vertices[i].Set(position.x - (charInfo.offsetY * calculatedScale),
									                     position.y + (charInfo.offsetX * calculatedScale),
									                     -charInfo.h * calculatedScale,
									                     charInfo.w * calculatedScale);
									
									if (font.DynamicFont)
									{
										//Dynamic
										this.uvs[i].Set(charInfo.uvX / font.FontInfo.scaleW,
										                (charInfo.uvY + charInfo.uvH) / font.FontInfo.scaleH,
										                charInfo.uvW / font.FontInfo.scaleW,
										                - charInfo.uvH / font.FontInfo.scaleH);
										this.flipped[i] = charInfo.flipped;
									}
									else
									{
										// Static font
										this.uvs[i].Set(charInfo.uvX / font.FontInfo.scaleW,
										                charInfo.uvY / font.FontInfo.scaleH,
										                charInfo.w / font.FontInfo.scaleW,
										                charInfo.h / font.FontInfo.scaleH);
										this.flipped[i] = false;
									}
									
					
									if(colourStack.Count > 0)
									{
										this.colours[i] = colourStack.Peek();
									}
									else
									{
										this.colours[i] = Color.white;
									}

									if(this.fontSpacing == UIFont.FontSpacing.ForcedProportional)
									{
					    				position.y += font.FontInfo.maxCharacterWidth * calculatedScale;
					    			}
									else if(this.fontSpacing == UIFont.FontSpacing.ForcedProportionalNumericOnly && Char.IsDigit(character))
									{
										position.y += font.FontInfo.maxNumericWidth * calculatedScale;
									}
									else
									{
					    				position.y += charInfo.advanceX * calculatedScale;
									}

									if (character == ' ')
									{
										position.y += stretch;
									}
						    	}

								previousCharacter = character;
					    		i ++;
							}
						}
			    		
			    		offset += info.height;
					}

					break;

				// Text starts at the bottom edge and runs towards negative y. Lines step
				// rightwards along x.
				case TextOrientationType.Left:

					foreach(TextLineInfo info in this.lineInfo)
					{
						Vector2 position = new Vector2(-renderTransform.pivot.x * _renderSize.width, -renderTransform.pivot.y * _renderSize.height);

						char previousCharacter = '\0';
						float stretch = 0f;
						
						position.y += _renderSize.height;
						
						switch (this.textHorizontalAlignment)
						{
						case TextHorizontalAlignmentType.Left:
							position.y += 0f;
							break;
							
						case TextHorizontalAlignmentType.Center:
							position.y -= (_renderSize.height - info.width) / 2f;
							break;
							
						case TextHorizontalAlignmentType.Right:
							position.y -= (_renderSize.height - info.width);
							break;
							
						case TextHorizontalAlignmentType.Justify:
							position.y += 0f;
							
							if (info.words > 1)
							{
								stretch = (_renderSize.height - info.width) / (float)(info.words - 1);
							}
							break;
						}
						
						switch (this.textVerticalAlignment)
						{
						case TextVerticalAlignmentType.Top:
							position.x += offset;
							break;
							
						case TextVerticalAlignmentType.Center:
							position.x += offset + (_renderSize.width - totalHeight) / 2f;
							break;
							
						case TextVerticalAlignmentType.Bottom:
							position.x += offset + (_renderSize.width - totalHeight);
							break;
						}

						if (this.verticalPack)
						{
							position.x += info.yAdjust;
						}

						for(int charIndex = info.startIndex; charIndex <= info.endIndex && charIndex < this.text.Length; charIndex++)
						{
							char character = this.GetCharacter(ref charIndex, info);

							if(character != 0)
							{
						    	UIFont.CharInformation charInfo;
						    	
						    	if(font.GetCharacterInformation(character, out charInfo))
						    	{
									if(previousCharacter != 0)
									{
										if(this.fontSpacing == UIFont.FontSpacing.Native || (this.fontSpacing == UIFont.FontSpacing.ForcedProportionalNumericOnly && !Char.IsDigit(previousCharacter)))
										{
										    int kerning;
										    UIFont.CharInformation previousCharInfo;
											if(font.GetCharacterInformation(previousCharacter, out previousCharInfo) &&
											   previousCharInfo.kerningInfo != null && previousCharInfo.kerningInfo.TryGetValue(this.text[charIndex], out kerning))
											{
												// Kerning, advance and stretch are all subtracted,
												// because text grows towards negative y here.
												position.y -= kerning * calculatedScale;
											}	
										}	
									}
									else
									{
										// Move the character so everything stays on screen
										position.y += charInfo.offsetX * calculatedScale;
									}
									
									this.vertices[i].Set(position.x + (charInfo.offsetY * calculatedScale),
									                     position.y - (charInfo.offsetX * calculatedScale),
									                     charInfo.h * calculatedScale,
									                     charInfo.w * calculatedScale);
									
									if (font.DynamicFont)
									{
										//Dynamic
										this.uvs[i].Set(charInfo.uvX / font.FontInfo.scaleW,
										                (charInfo.uvY + charInfo.uvH) / font.FontInfo.scaleH,
										                charInfo.uvW / font.FontInfo.scaleW,
										                - charInfo.uvH / font.FontInfo.scaleH);
										this.flipped[i] = charInfo.flipped;
									}
									else
									{
										// Static font
										this.uvs[i].Set(charInfo.uvX / font.FontInfo.scaleW,
										                charInfo.uvY / font.FontInfo.scaleH,
										                charInfo.w / font.FontInfo.scaleW,
										                charInfo.h / font.FontInfo.scaleH);
										this.flipped[i] = false;
									}
									
					
									if(colourStack.Count > 0)
									{
										this.colours[i] = colourStack.Peek();
									}
									else
									{
										this.colours[i] = Color.white;
									}

									if(this.fontSpacing == UIFont.FontSpacing.ForcedProportional)
									{
					    				position.y -= font.FontInfo.maxCharacterWidth * calculatedScale;
					    			}
									else if(this.fontSpacing == UIFont.FontSpacing.ForcedProportionalNumericOnly && Char.IsDigit(character))
									{
										position.y -= font.FontInfo.maxNumericWidth * calculatedScale;
									}
									else
									{
					    				position.y -= charInfo.advanceX * calculatedScale;
									}

									if (character == ' ')
									{
										position.y -= stretch;
									}
						    	}

								previousCharacter = character;
					    		i ++;
							}
						}
			    		
			    		offset += info.height;
					}

					break;

				// Text starts at the right edge, one line height up from the bottom, and runs
				// towards negative x. Lines step upwards.
				case TextOrientationType.UpsideDown:
					foreach(TextLineInfo info in this.lineInfo)
					{
						Vector2 position = new Vector2(-renderTransform.pivot.x * _renderSize.width, -renderTransform.pivot.y * _renderSize.height);

						char previousCharacter = '\0';
						float stretch = 0f;

						position.y += (RenderSize.height - info.height);
						position.x += RenderSize.width;

						switch (this.textHorizontalAlignment)
						{
						case TextHorizontalAlignmentType.Left:
							position.x += 0f;
							break;
							
						case TextHorizontalAlignmentType.Center:
							position.x -= (_renderSize.width - info.width) / 2f;
							break;
							
						case TextHorizontalAlignmentType.Right:
							position.x -= (_renderSize.width - info.width);
							break;
							
						case TextHorizontalAlignmentType.Justify:
							position.x += 0f;
							
							if (info.words > 1)
							{
								stretch = (_renderSize.width - info.width) / (float)(info.words - 1);
							}
							break;
						}
						
						switch (this.textVerticalAlignment)
						{
						case TextVerticalAlignmentType.Top:
							position.y -= offset;
							break;
							
						case TextVerticalAlignmentType.Center:
							position.y -= offset + (_renderSize.height - totalHeight) / 2f;
							break;
							
						case TextVerticalAlignmentType.Bottom:
							position.y -= offset + (_renderSize.height - totalHeight);
							break;
						}

						if (this.verticalPack)
						{
							position.y += info.yAdjust;
						}

						for(int charIndex = info.startIndex; charIndex <= info.endIndex && charIndex < this.text.Length; charIndex++)
						{
							char character = this.GetCharacter(ref charIndex, info);
							
							if(character != 0)
							{
						    	UIFont.CharInformation charInfo;
						    	
						    	if(font.GetCharacterInformation(character, out charInfo))
						    	{
									if(previousCharacter != 0)
									{
										if(this.fontSpacing == UIFont.FontSpacing.Native || (this.fontSpacing == UIFont.FontSpacing.ForcedProportionalNumericOnly && !Char.IsDigit(previousCharacter)))
										{
										    int kerning;
										    UIFont.CharInformation previousCharInfo;
											if(font.GetCharacterInformation(previousCharacter, out previousCharInfo) &&
											   previousCharInfo.kerningInfo != null && previousCharInfo.kerningInfo.TryGetValue(this.text[charIndex], out kerning))
											{
												position.x -= kerning * calculatedScale;								
											}	
										}	
									}
									else
									{
										// Move the character so everything stays on screen
										position.x += charInfo.offsetX * calculatedScale;
									}
									
									// Width and height are both negative, and the line height is
									// added to y, so each quad is mirrored on both axes from its
									// anchor.
									this.vertices[i].Set(position.x - (charInfo.offsetX * calculatedScale),
									                     position.y + info.height - (charInfo.offsetY * calculatedScale),
									                     -charInfo.w * calculatedScale,
									                     -charInfo.h * calculatedScale);
									
									if (font.DynamicFont)
									{
										//Dynamic
										this.uvs[i].Set(charInfo.uvX / font.FontInfo.scaleW,
										                (charInfo.uvY + charInfo.uvH) / font.FontInfo.scaleH,
										                charInfo.uvW / font.FontInfo.scaleW,
										                - charInfo.uvH / font.FontInfo.scaleH);
										this.flipped[i] = charInfo.flipped;
									}
									else
									{
										// Static font
										this.uvs[i].Set(charInfo.uvX / font.FontInfo.scaleW,
										                charInfo.uvY / font.FontInfo.scaleH,
										                charInfo.w / font.FontInfo.scaleW,
										                charInfo.h / font.FontInfo.scaleH);
										this.flipped[i] = false;
									}
									
					
									if(colourStack.Count > 0)
									{
										this.colours[i] = colourStack.Peek();
									}
									else
									{
										this.colours[i] = Color.white;
									}

									if(this.fontSpacing == UIFont.FontSpacing.ForcedProportional)
									{
					    				position.x -= font.FontInfo.maxCharacterWidth * calculatedScale;
					    			}
									else if(this.fontSpacing == UIFont.FontSpacing.ForcedProportionalNumericOnly && Char.IsDigit(character))
									{
										position.x -= font.FontInfo.maxNumericWidth * calculatedScale;
									}
									else
									{
					    				position.x -= charInfo.advanceX * calculatedScale;
									}

									if (character == ' ')
									{
										position.x -= stretch;
									}
						    	}

								previousCharacter = character;
					    		i ++;
							}
						}
			    		
			    		offset += info.height;
					}
				    break;
				    
				}

			    // Clear Extra verts
			    while(i < this.vertices.Length)
			    {
			    	// Leftover slots, from tags, missing characters or a longer array, become
			    	// zero-size quads.
			    	this.vertices[i++].Set(0f, 0f, 0f, 0f);
			    }
			}
			
			if (this.sharedMesh != null)
			{
				// Clearing first lets a shorter vertex array be assigned without the old triangles
				// pointing past its end.
				this.sharedMesh.Clear();
			}
			
			if (clipStatus == UIClipper.ClipStatus.Partial)
			{
				// Each quad's corners are clipped against the clip polygon in this element's
				// space. The boolean passed for Left and Right marks sideways quads, and the
				// flipped flag is passed through.
				Vector2[] clipAreaCS = UIClipper.ConvertClipPolygonToClipSpace(this, UIManager.GetClipPolygon());
				Vector2[] vertsF = new Vector2[4]; 
				Vector2[] uvsF = new Vector2[4]; 
				Vector3[] clippedVerts = null;
				Vector2[] clippedUVs = null;
				int[] clippedTris = null;

				// Capacities allow for clipped polygons with more corners than the original quad.
				List<Vector3> verticesL = new List<Vector3>(this.vertices.Length * 6);
				List<Vector2> uvsL = new List<Vector2>(this.vertices.Length * 6);
				List<Color> coloursL = new List<Color>(this.vertices.Length * 6);
				List<int> trianglesL = new List<int>(this.vertices.Length * 9);

				for(int i = 0; i < this.vertices.Length; i++)
			    {
					switch (this.textOrientation)
					{
					case TextOrientationType.Normal:
				    	// Add these to the mesh
						vertsF[0].Set(this.vertices[i].x, this.vertices[i].y);
						vertsF[1].Set(this.vertices[i].x + this.vertices[i].z, this.vertices[i].y);
						vertsF[2].Set(this.vertices[i].x + this.vertices[i].z, this.vertices[i].y + this.vertices[i].w);
						vertsF[3].Set(this.vertices[i].x, this.vertices[i].y + this.vertices[i].w);
						// A flipped glyph swaps the UVs of corners 0 and 2, so an atlas glyph
						// stored rotated is sampled correctly.
						if (this.flipped[i])
						{
							uvsF[2].Set(this.uvs[i].x, this.uvs[i].y);
							uvsF[1].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y);
							uvsF[0].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y + this.uvs[i].w);
							uvsF[3].Set(this.uvs[i].x, this.uvs[i].y + this.uvs[i].w);
						}
						else
						{
							uvsF[0].Set(this.uvs[i].x, this.uvs[i].y);
							uvsF[1].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y);
							uvsF[2].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y + this.uvs[i].w);
							uvsF[3].Set(this.uvs[i].x, this.uvs[i].y + this.uvs[i].w);
						}

						UIClipper.ClipVertices(vertsF, uvsF, clipAreaCS, out clippedVerts, out clippedUVs, out clippedTris, false, this.flipped[i]);
						break;

					case TextOrientationType.Left:
						vertsF[0].Set(this.vertices[i].x, this.vertices[i].y);
						vertsF[1].Set(this.vertices[i].x, this.vertices[i].y - this.vertices[i].w);
						vertsF[2].Set(this.vertices[i].x + this.vertices[i].z, this.vertices[i].y - this.vertices[i].w);
						vertsF[3].Set(this.vertices[i].x + this.vertices[i].z, this.vertices[i].y);
						if (this.flipped[i])
						{
							uvsF[2].Set(this.uvs[i].x, this.uvs[i].y);
							uvsF[1].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y);
							uvsF[0].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y + this.uvs[i].w);
							uvsF[3].Set(this.uvs[i].x, this.uvs[i].y + this.uvs[i].w);
						}
						else
						{
							uvsF[0].Set(this.uvs[i].x, this.uvs[i].y);
							uvsF[1].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y);
							uvsF[2].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y + this.uvs[i].w);
							uvsF[3].Set(this.uvs[i].x, this.uvs[i].y + this.uvs[i].w);
						}

						UIClipper.ClipVertices(vertsF, uvsF, clipAreaCS, out clippedVerts, out clippedUVs, out clippedTris, true, this.flipped[i]);
				    	break;

					case TextOrientationType.Right:
						vertsF[0].Set(this.vertices[i].x, this.vertices[i].y);
						vertsF[1].Set(this.vertices[i].x, this.vertices[i].y + this.vertices[i].w);
						vertsF[2].Set(this.vertices[i].x + this.vertices[i].z, this.vertices[i].y + this.vertices[i].w);
						vertsF[3].Set(this.vertices[i].x + this.vertices[i].z, this.vertices[i].y);
						if (this.flipped[i])
						{
							uvsF[2].Set(this.uvs[i].x, this.uvs[i].y);
							uvsF[1].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y);
							uvsF[0].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y + this.uvs[i].w);
							uvsF[3].Set(this.uvs[i].x, this.uvs[i].y + this.uvs[i].w);
						}
						else
						{
							uvsF[0].Set(this.uvs[i].x, this.uvs[i].y);
							uvsF[1].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y);
							uvsF[2].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y + this.uvs[i].w);
							uvsF[3].Set(this.uvs[i].x, this.uvs[i].y + this.uvs[i].w);
						}

						UIClipper.ClipVertices(vertsF, uvsF, clipAreaCS, out clippedVerts, out clippedUVs, out clippedTris, true, this.flipped[i]);
				    	break;

					case TextOrientationType.UpsideDown:
						vertsF[0].Set(this.vertices[i].x, this.vertices[i].y);
						vertsF[1].Set(this.vertices[i].x + this.vertices[i].z, this.vertices[i].y);
						vertsF[2].Set(this.vertices[i].x + this.vertices[i].z, this.vertices[i].y + this.vertices[i].w);
						vertsF[3].Set(this.vertices[i].x, this.vertices[i].y + this.vertices[i].w);
						if (this.flipped[i])
						{
							uvsF[2].Set(this.uvs[i].x, this.uvs[i].y);
							uvsF[1].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y);
							uvsF[0].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y + this.uvs[i].w);
							uvsF[3].Set(this.uvs[i].x, this.uvs[i].y + this.uvs[i].w);
						}
						else
						{
							uvsF[0].Set(this.uvs[i].x, this.uvs[i].y);
							uvsF[1].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y);
							uvsF[2].Set(this.uvs[i].x + this.uvs[i].z, this.uvs[i].y + this.uvs[i].w);
							uvsF[3].Set(this.uvs[i].x, this.uvs[i].y + this.uvs[i].w);
						}

						UIClipper.ClipVertices(vertsF, uvsF, clipAreaCS, out clippedVerts, out clippedUVs, out clippedTris, false, this.flipped[i]);
				    	break;
				    	
					}

					if (clippedVerts != null)
					{
						for (int ii = 0; ii < clippedTris.Length; ii++)
						{
							// The clipper returns indices local to its own output, so they are
							// shifted by the vertices already collected.
							trianglesL.Add(clippedTris[ii] + verticesL.Count);
						}
						
						verticesL.AddRange(clippedVerts);
						uvsL.AddRange(clippedUVs);
						
						for (int ii = 0; ii < clippedVerts.Length; ii++)
						{
							// Every clipped vertex takes the glyph's tag colour.
							coloursL.Add(this.colours[i]);
						}
					}
			    }

				// Skew is applied to the collected vertices before assignment, as in the unclipped
				// path.
				if (RenderTransform.skew != Vector2.zero)
				{
					SkewVertices(RenderTransform.skew, verticesL);
				}

				sharedMesh.vertices = verticesL.ToArray();
				sharedMesh.uv = uvsL.ToArray();
				sharedMesh.triangles = trianglesL.ToArray();
				sharedMesh.colors = coloursL.ToArray();
			}
			else if (clipStatus == UIClipper.ClipStatus.None)
			{
				// Allocate new arrays
				if (this.meshVertices == null || this.meshVertices.Length != (this.vertices.Length * 4))
				{
					// Reallocated only when the character count changes, so editing text of the
					// same length reuses the arrays.
					this.meshVertices = new Vector3[this.vertices.Length * 4];
					this.meshUVs = new Vector2[this.vertices.Length * 4];
					this.meshColours = new Color[this.vertices.Length * 4];
					
					this.meshTriangles = new int[this.vertices.Length * 6];
				}

				for(int i = 0; i<this.vertices.Length; i++)
				{
					int index = i * 4;
					int idx = i * 6;

					Vector4 poses = this.vertices[i];
					Vector4 uvs = this.uvs[i];

					switch (this.textOrientation)
					{
					case TextOrientationType.Normal:
						// The y-down layout is negated into mesh space. Corners go top-left,
						// top-right, bottom-right, bottom-left.
						this.meshVertices[index] = new Vector3(poses[0], -poses[1], 0f);
						this.meshVertices[index+1] = new Vector3(poses[0]+poses[2], -poses[1], 0f);
						this.meshVertices[index+2] = new Vector3(poses[0]+poses[2], -(poses[1]+poses[3]), 0f);
						this.meshVertices[index+3] = new Vector3(poses[0], -(poses[1]+poses[3]), 0f);
						if (this.flipped[i])
						{
							// V is mirrored with 1 - v. A flipped glyph swaps corners 0 and 2 as
							// in the clipped path.
							this.meshUVs[index+2] = new Vector2(uvs[0], 1f - uvs[1]);
							this.meshUVs[index+1] = new Vector2(uvs[0]+uvs[2], 1f - uvs[1]);
							this.meshUVs[index+0] = new Vector2(uvs[0]+uvs[2], 1f - (uvs[1]+uvs[3]));
							this.meshUVs[index+3] = new Vector2(uvs[0], 1f - (uvs[1]+uvs[3]));
						}
						else
						{
							this.meshUVs[index+0] = new Vector2(uvs[0], 1f - uvs[1]);
							this.meshUVs[index+1] = new Vector2(uvs[0]+uvs[2], 1f - uvs[1]);
							this.meshUVs[index+2] = new Vector2(uvs[0]+uvs[2], 1f - (uvs[1]+uvs[3]));
							this.meshUVs[index+3] = new Vector2(uvs[0], 1f - (uvs[1]+uvs[3]));
						}

						break;

					case TextOrientationType.Left:
						// Left orientation stores y at the quad's far end, so the corners are
						// built from y minus height upwards.
						this.meshVertices[index] = new Vector3(poses[0], -(poses[1]-poses[3]), 0f);
						this.meshVertices[index+1] = new Vector3(poses[0]+poses[2], -(poses[1]-poses[3]), 0f);
						this.meshVertices[index+2] = new Vector3(poses[0]+poses[2], -poses[1], 0f);
						this.meshVertices[index+3] = new Vector3(poses[0], -poses[1], 0f);
						if (this.flipped[i])
						{
							this.meshUVs[index+2] = new Vector2(uvs[0]+uvs[2], 1f - uvs[1]);
							this.meshUVs[index+1] = new Vector2(uvs[0]+uvs[2], 1f - (uvs[1]+uvs[3]));
							this.meshUVs[index] = new Vector2(uvs[0], 1f - (uvs[1]+uvs[3]));
							this.meshUVs[index+3] = new Vector2(uvs[0], 1f - uvs[1]);
						}
						else
						{
							this.meshUVs[index] = new Vector2(uvs[0]+uvs[2], 1f - uvs[1]);
							this.meshUVs[index+1] = new Vector2(uvs[0]+uvs[2], 1f - (uvs[1]+uvs[3]));
							this.meshUVs[index+2] = new Vector2(uvs[0], 1f - (uvs[1]+uvs[3]));
							this.meshUVs[index+3] = new Vector2(uvs[0], 1f - uvs[1]);
						}

						break;
						
					case TextOrientationType.Right:
						this.meshVertices[index] = new Vector3(poses[0], -poses[1], 0f);
						this.meshVertices[index+1] = new Vector3(poses[0], -(poses[1]+poses[3]), 0f);
						this.meshVertices[index+2] = new Vector3(poses[0]+poses[2], -(poses[1]+poses[3]), 0f);
						this.meshVertices[index+3] = new Vector3(poses[0]+poses[2], -poses[1], 0f);
						if (this.flipped[i])
						{
							this.meshUVs[index+2] = new Vector2(uvs[0], 1f - uvs[1]);
							this.meshUVs[index+1] = new Vector2(uvs[0]+uvs[2], 1f - uvs[1]);
							this.meshUVs[index+0] = new Vector2(uvs[0]+uvs[2], 1f - (uvs[1]+uvs[3]));
							this.meshUVs[index+3] = new Vector2(uvs[0], 1f - (uvs[1]+uvs[3]));
						}
						else
						{
							this.meshUVs[index+0] = new Vector2(uvs[0], 1f - uvs[1]);
							this.meshUVs[index+1] = new Vector2(uvs[0]+uvs[2], 1f - uvs[1]);
							this.meshUVs[index+2] = new Vector2(uvs[0]+uvs[2], 1f - (uvs[1]+uvs[3]));
							this.meshUVs[index+3] = new Vector2(uvs[0], 1f - (uvs[1]+uvs[3]));
						}
						
						break;
						
					case TextOrientationType.UpsideDown:
						this.meshVertices[index] = new Vector3(poses[0], -poses[1], 0f);
						this.meshVertices[index+1] = new Vector3(poses[0]+poses[2], -poses[1], 0f);
						this.meshVertices[index+2] = new Vector3(poses[0]+poses[2], -(poses[1]+poses[3]), 0f);
						this.meshVertices[index+3] = new Vector3(poses[0], -(poses[1]+poses[3]), 0f);
						if (this.flipped[i])
						{
							this.meshUVs[index+2] = new Vector2(uvs[0], 1f - uvs[1]);
							this.meshUVs[index+1] = new Vector2(uvs[0]+uvs[2], 1f - uvs[1]);
							this.meshUVs[index+0] = new Vector2(uvs[0]+uvs[2], 1f - (uvs[1]+uvs[3]));
							this.meshUVs[index+3] = new Vector2(uvs[0], 1f - (uvs[1]+uvs[3]));
						}
						else
						{
							this.meshUVs[index+0] = new Vector2(uvs[0], 1f - uvs[1]);
							this.meshUVs[index+1] = new Vector2(uvs[0]+uvs[2], 1f - uvs[1]);
							this.meshUVs[index+2] = new Vector2(uvs[0]+uvs[2], 1f - (uvs[1]+uvs[3]));
							this.meshUVs[index+3] = new Vector2(uvs[0], 1f - (uvs[1]+uvs[3]));
						}

						break;
						
					}

					this.meshColours[index] = this.colours[i];
					this.meshColours[index+1] = this.colours[i];
					this.meshColours[index+2] = this.colours[i];
					this.meshColours[index+3] = this.colours[i];

					// Two triangles per slot, (0, 1, 2) and (2, 3, 0). Slot 2 has corners from 8,
					// so it gives 8, 9, 10, 10, 11, 8.
					this.meshTriangles[idx] = index;
					this.meshTriangles[idx+1] = index+1;
					this.meshTriangles[idx+2] = index+2;
					this.meshTriangles[idx+3] = index+2;
					this.meshTriangles[idx+4] = index+3;
					this.meshTriangles[idx+5] = index;
				}

				if (RenderTransform.skew != Vector2.zero)
				{
					// Skew is applied in place to the cached vertex array before it is assigned.
					SkewVertices(RenderTransform.skew, meshVertices);
				}
			    
			    //Assign to the mesh
			    this.sharedMesh.vertices = this.meshVertices;
			    this.sharedMesh.uv = meshUVs;
			    this.sharedMesh.triangles = this.meshTriangles;
			    this.sharedMesh.colors = this.meshColours;
			}
		}
	}

	// Languages with their own rules for where a line may break
	private bool HasSpecialCaseForLineBreaks()
	{
		// The exact name strings enable break-anywhere wrapping in UpdateLineInfo. Any other
		// language wraps only at spaces.
		switch (MonoSingletonAuto<LanguageManager>.Instance.GameLanguage)
		{
		case "Japanese":
		case "Chinese Simplified":
		case "Chinese Traditional":
			return true;
		default:
			return false;
		}
	}
	
	/// <summary>
	/// Dispatches per language. The default true is only reached for languages that
	/// HasSpecialCaseForLineBreaks does not enable.
	/// </summary>
	private bool CanLineBreak(int character, int prevCharacter)
	{
		switch (MonoSingletonAuto<LanguageManager>.Instance.GameLanguage)
		{
		case "Japanese":
			return CanLineBreak_Japanese(character, prevCharacter);
		case "Chinese Simplified":
			return CanLineBreak_SimplifiedChinese(character, prevCharacter);
		case "Chinese Traditional":
			return CanLineBreak_TraditionalChinese(character, prevCharacter);
		default:
			return true;
		}
	}
	
	/// <summary>
	/// Answers whether a line may break between prevCharacter and character. Two adjacent ASCII
	/// letters never break, which keeps Latin words whole. Listed previous characters may not end a
	/// line, and listed current characters may not start one.
	/// </summary>
	private bool CanLineBreak_Japanese(int character, int prevCharacter)
	{
		// true if line break is allowed, false if not.
		bool lineBreak = true;

		if ((character >= (int)'a' && character <= (int)'z') || (character >= (int)'A' && character <= (int)'Z'))
		{
			if ((prevCharacter >= (int)'a' && prevCharacter <= (int)'z') || (prevCharacter >= (int)'A' && prevCharacter <= (int)'Z'))
			{
				return false;
			}
		}

		// Codes in this list block a break after them.
		switch(prevCharacter)
		{
			// False because these characters should not be a last character of a line.
			// They are allowed only within a line.
		case 0x8165:
		case 0x8167:
		case 0x8169:
		case 0x816B:
		case 0x816D:
		case 0x816F:
		case 0x8171:
		case 0x8173:
		case 0x8175:
		case 0x8177:
		case 0x8179:
		case 0x818F:
		case 0x8190:
		case 0x8192:
		case '[':
		case '\\':
		case '$':
		case '(':
		case '{':
		case 0x00a2:
			lineBreak = false;
			break;
			
		default:
			break;
		}

		if (lineBreak == true)
		{
			// Codes in this list block a break before them. This is checked only if the previous
			// character allowed the break.
			switch(character)
			{
			case 0x8141:
			case 0x8142:
			case 0x8143:
			case 0x8144:
			case 0x8145:
			case 0x8146:
			case 0x8147:
			case 0x8148:
			case 0x8149:
			case 0x814A:
			case 0x814B:
			case 0x8152:
			case 0x8153:
			case 0x8154:
			case 0x8155:
			case 0x8158:
			case 0x815B:
			case 0x8166:
			case 0x8168:
			case 0x816A:
			case 0x816C:
			case 0x816E:
			case 0x8170:
			case 0x8172:
			case 0x8174:
			case 0x8176:
			case 0x8178:
			case 0x817A:

			case 0x00a1:
			case 0x00a3:
			case 0x00a4:
			case 0x00a5:
			case 0x00a7:
			case 0x00a8:
			case 0x00a9:
			case 0x00aa:
			case 0x00ab:
			case 0x00ac:
			case 0x00ad:
			case 0x00ae:
			case 0x00af:
			case 0x00b0:

			case 0x818B:
			case 0x818C:
			case 0x818D:
			case 0x818E:
			case 0x8191:
			case 0x8193:

			case 0x829F:
			case 0x82A1:
			case 0x82A3:
			case 0x82A5:
			case 0x82A7:

			case 0x8340:
			case 0x8342:
			case 0x8344:
			case 0x8346:
			case 0x8348:

			case ')':
			case ',':
			case '.':
			case 0xFF1A:
			case 0xFF1B:
			case 0xFF1F:

			case 0x82E1:
			case 0x82E3:
			case 0x82E5:

			case 0x8383:
			case 0x8385:
			case 0x8387:

			case 0x00de:
			case 0x00df:

			case '、':
			case '。':
			case 0x8395:
			case 0x8396:

			case '!':
			case '%':
			case '?':
			case ']':
			case '}':
			case 0x81F1:
			case 0x82C1:
			case 0x82EC:
			case 0x8362:
			case 0x838E:
			case 0xFF01:
				lineBreak = false;
				break;
				
			default:
				break;
			}
		}
		
		return lineBreak;
	}
	
	private bool CanLineBreak_TraditionalChinese(int character, int prevCharacter)
	{
		// Starts from the Japanese rules and can only add restrictions, so a break needs both rule
		// sets to allow it.
		bool lineBreak = this.CanLineBreak_Japanese(character, prevCharacter);
		
		// true if line break is allowed, false if not.
		if(lineBreak)
		{	
			// Further codes that may not end a line.
			switch(prevCharacter)
			{
				case 0xa15d:
				case 0xa15f:
				case 0xa161:
				case 0xa163:
				case 0xa165:
				case 0xa167:
				case 0xa169:
				case 0xa16b:
				case 0xa16d:
				case 0xa16f:
				case 0xa171:
				case 0xa173:
				case 0xa175:
				case 0xa177:
				case 0xa179:
				case 0xa17b:
				case 0xa17d:
				case 0xa1a1:
				case 0xa1a3:
				case 0xa1a5:
				case 0xa1a7:
				case 0xa1a9:
				case 0xa1ab:
				case 0x0028: //(
				case 0x005B: //[
				case 0x007B: //{
					lineBreak = false;
					break;
			}

			if (lineBreak)
			{
				// Further codes that may not start a line.
				switch(character)
				{
				case 0xa141:
				case 0xa142:
				case 0xa143:
				case 0xa144:
				case 0xa145:
				case 0xa146:
				case 0xa147:
				case 0xa148:
				case 0xa149:
				case 0xa14a:
				case 0xa14b:
				case 0xa14c:
				case 0xa14d:
				case 0xa14e:
				case 0xa14f:
				case 0xa150:
				case 0xa151:
				case 0xa152:
				case 0xa153:
				case 0xa154:
				case 0xa155:
				case 0xa156:
				case 0xa157:
				case 0xa158:
				case 0xa159:
				case 0xa15a:
				case 0xa15b:
				case 0xa15c:
				case 0xa15e:
				case 0xa160:
				case 0xa162:
				case 0xa164:
				case 0xa166:
				case 0xa168:
				case 0xa16a:
				case 0xa16c:
				case 0xa16e:
				case 0xa170:
				case 0xa172:
				case 0xa174:
				case 0xa176:
				case 0xa178:
				case 0xa17a:
				case 0xa17c:
				case 0xa17e:
				case 0xa1a2:
				case 0xa1a4:
				case 0xa1a6:
				case 0xa1a8:
				case 0xa1aa:
				case 0xa1ac:
				case 0x0029: // )
				case 0x002C: // ,
				case 0x002E: // .
				case 0x003A: // :
				case 0x003B: // ;
				case 0x003F: // ?
				case 0x0021: // !
				case 0x005D: // ]
				case 0x007D: // }
					lineBreak = false;
					break;
				}
			}
		}
		
		return lineBreak;
	}
	
	private bool CanLineBreak_SimplifiedChinese(int character, int prevCharacter)
	{
		// Same layering as the traditional variant: the Japanese result first, then this
		// language's extra lists of characters that may not end or start a line.
		bool lineBreak = this.CanLineBreak_Japanese(character, prevCharacter);
		
		// true if line break is allowed, false if not.
		if(lineBreak)
		{	
			switch(prevCharacter)
			{
				case 0xa3a8:
				case 0xa3ae:
				case 0xa3b0:
				case 0xa3b1:
				case 0xa3b2:
				case 0xa3b3:
				case 0xa3b4:
				case 0xa3b5:
				case 0xa3b6:
				case 0xa3b7:
				case 0xa3b8:
				case 0xa3b9:
				case 0xa1ae:
				case 0xa1b0:
				case 0xa1b2:
				case 0xa1b4:
				case 0xa1b6:
				case 0xa1b8:
				case 0xa1ba:
				case 0xa1bc:
				case 0xa1be:
				case 0x0028: //(
				case 0x005B: //[
				case 0x007B: //{
				case 0xa3db:
				case 0xa3fb:
					lineBreak = false;
					break;
			}
			
			if (lineBreak)
			{
				switch(character)
				{
				case 0xa1a2:
				case 0xa1a3:
				case 0xa1a4:
				case 0xa1a5:
				case 0xa1a6:
				case 0xa1a7:
				case 0xa1a8:
				case 0xa1a9:
				case 0xa1aa:
				case 0xa1ab:
				case 0xa1ac:
				case 0xa1ad:
				case 0xa1af:
				case 0xa1b1:
				case 0xa1b3:
				case 0xa1b5:
				case 0xa1b7:
				case 0xa1b9:
				case 0xa1bb:
				case 0xa1bd:
				case 0xa1bf:
				case 0xa1c3:
				case 0xa3a7:
				case 0xa3a9:
				case 0xa3ac:
				case 0xa3ae:
				case 0x0029: // )
				case 0x002C: // ,
				case 0x002E: // .
				case 0x003A: // :
				case 0x003B: // ;
				case 0x003F: // ?
				case 0xa3ba:
				case 0xa3bb:
				case 0xa3bf:
				case 0xa3dd:
				case 0xa3e0:
				case 0xa3a1:
				case 0xa3a2:
				case 0xa3fc:
				case 0xa3fd:
				case 0x0021: // !
				case 0x005D: // ]
				case 0x007D: // }
					lineBreak = false;
					break;
				}
			}
		}

		return lineBreak;
	}
}
