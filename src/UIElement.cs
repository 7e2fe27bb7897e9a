/*
 * Base of every UI layout node: margin, alignment, size limits, render transform, visibility,
 * invalidation flags and the property-changed dispatch that PropertyChangedSubscriber<T> fills.
 * The layout passes (Measure, Arrange, Render) call the *Override members of the subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIElement : MonoBehaviour
{
	public enum VisibilityType
	{
		Visible,
		Hidden,
		Collapsed,
		Gone
	}

	public enum HorizontalAlignmentType
	{
		Left,
		Center,
		Right,
		Stretch
	}

	public enum VerticalAlignmentType
	{
		Top,
		Center,
		Bottom,
		Stretch
	}

	public enum HorizontalOffsetType
	{
		Left,
		Right
	}

	public enum VerticalOffsetType
	{
		Top,
		Bottom
	}

	public enum MarginModes
	{
		Int,
		Float
	}

	[Flags]
	public enum InvalidateFlags
	{
		Measure = 1 << 0,
		Arrange = 1 << 1,
		Render = 1 << 2,
		Mesh = 1 << 3,
		Material = 1 << 4,
		Definition = 1 << 5,
		RenderTransform = 1 << 6,
		Attributes = 1 << 7,
		HitTestArea = 1 << 8,
		RectTransform = 1 << 9,
		RenderRecursive = 1 << 10,
		SafeUpdate = 1 << 11,
		NeedsMeasure = Measure,
		NeedsArrange = Arrange,
		NeedsMesh = Mesh,
		RequiresMeasure = Measure,
		RequiresArrange = Arrange,
		RequiresMesh = Mesh,
		Layout = Measure | Arrange,
		All = Measure | Arrange | Render | Mesh | Material | Definition | RenderTransform | Attributes | HitTestArea | RectTransform | RenderRecursive | SafeUpdate,
		InvalidateFlags_All = All
	}

	[Flags]
	public enum PropertyChangedSubscriberFlags
	{
		UIStackPanel = 1 << 0,
		UISystemText = 1 << 1,
		UITextBlock = 1 << 2,
		UIUniformGrid = 1 << 3,
		UIBorder = 1 << 4
	}

	/// <summary>
	/// Bits of the subclasses that have already registered their property-changed subscribers.
	/// </summary>
	public static PropertyChangedSubscriberFlags propertyChangedSubscriberFlags;

	private static Dictionary<string, List<KeyValuePair<Type, Action<UIElement>>>> propertyChangedHandlers = new Dictionary<string, List<KeyValuePair<Type, Action<UIElement>>>>();

	[SerializeField]
	protected VisibilityType visibility = VisibilityType.Visible;
	[SerializeField]
	protected RectOffset margin = new RectOffset();
	[SerializeField]
	protected Rect marginFloat;
	[SerializeField]
	protected MarginModes marginMode = MarginModes.Int;
	[SerializeField]
	protected HorizontalAlignmentType horizontalAlignment = HorizontalAlignmentType.Stretch;
	[SerializeField]
	protected VerticalAlignmentType verticalAlignment = VerticalAlignmentType.Stretch;
	[SerializeField]
	protected HorizontalOffsetType horizontalOffset;
	[SerializeField]
	protected VerticalOffsetType verticalOffset;
	[SerializeField]
	protected float width = float.NaN;
	[SerializeField]
	protected float height = float.NaN;
	[SerializeField]
	protected float minWidth;
	[SerializeField]
	protected float minHeight;
	[SerializeField]
	protected float maxWidth = float.PositiveInfinity;
	[SerializeField]
	protected float maxHeight = float.PositiveInfinity;
	[SerializeField]
	protected int row;
	[SerializeField]
	protected int column;
	[SerializeField]
	protected int zIndex;
	[SerializeField]
	protected UITransform renderTransform = new UITransform();

	protected Size _renderSize;
	protected Size desiredSize;
	protected Rect finalRect;
	protected Vector2 renderOffset;
	protected InvalidateFlags invalidateFlags = InvalidateFlags.All;
	protected UIElement parent;
	protected UIRoot root;

	public VisibilityType Visibility
	{
		get
		{
			return visibility;
		}
		set
		{
			if (visibility != value)
			{
				visibility = value;
				NotifyPropertyChanged("Visibility");
			}
		}
	}

	public RectOffset Margin
	{
		get
		{
			return margin;
		}
		set
		{
			if (margin != value)
			{
				margin = value;
				NotifyPropertyChanged("Margin");
			}
		}
	}

	public Rect MarginFloat
	{
		get
		{
			return marginFloat;
		}
		set
		{
			if (marginFloat != value)
			{
				marginFloat = value;
				NotifyPropertyChanged("MarginFloat");
			}
		}
	}

	public MarginModes MarginMode
	{
		get
		{
			return marginMode;
		}
	}

	public HorizontalAlignmentType HorizontalAlignment
	{
		get
		{
			return horizontalAlignment;
		}
		set
		{
			if (horizontalAlignment != value)
			{
				horizontalAlignment = value;
				NotifyPropertyChanged("HorizontalAlignment");
			}
		}
	}

	public VerticalAlignmentType VerticalAlignment
	{
		get
		{
			return verticalAlignment;
		}
		set
		{
			if (verticalAlignment != value)
			{
				verticalAlignment = value;
				NotifyPropertyChanged("VerticalAlignment");
			}
		}
	}

	public HorizontalOffsetType HorizontalOffset
	{
		get
		{
			return horizontalOffset;
		}
		set
		{
			if (horizontalOffset != value)
			{
				horizontalOffset = value;
				NotifyPropertyChanged("HorizontalOffset");
			}
		}
	}

	public VerticalOffsetType VerticalOffset
	{
		get
		{
			return verticalOffset;
		}
		set
		{
			if (verticalOffset != value)
			{
				verticalOffset = value;
				NotifyPropertyChanged("VerticalOffset");
			}
		}
	}

	public float Width
	{
		get
		{
			return width;
		}
		set
		{
			if (width != value)
			{
				width = value;
				NotifyPropertyChanged("Width");
			}
		}
	}

	public float Height
	{
		get
		{
			return height;
		}
		set
		{
			if (height != value)
			{
				height = value;
				NotifyPropertyChanged("Height");
			}
		}
	}

	public float MinWidth
	{
		get
		{
			return minWidth;
		}
		set
		{
			if (minWidth != value)
			{
				minWidth = value;
				NotifyPropertyChanged("MinWidth");
			}
		}
	}

	public float MinHeight
	{
		get
		{
			return minHeight;
		}
		set
		{
			if (minHeight != value)
			{
				minHeight = value;
				NotifyPropertyChanged("MinHeight");
			}
		}
	}

	public float MaxWidth
	{
		get
		{
			return maxWidth;
		}
		set
		{
			if (maxWidth != value)
			{
				maxWidth = value;
				NotifyPropertyChanged("MaxWidth");
			}
		}
	}

	public float MaxHeight
	{
		get
		{
			return maxHeight;
		}
		set
		{
			if (maxHeight != value)
			{
				maxHeight = value;
				NotifyPropertyChanged("MaxHeight");
			}
		}
	}

	public int Row
	{
		get
		{
			return row;
		}
		set
		{
			if (row != value)
			{
				row = value;
				NotifyPropertyChanged("Row");
			}
		}
	}

	public int Column
	{
		get
		{
			return column;
		}
		set
		{
			if (column != value)
			{
				column = value;
				NotifyPropertyChanged("Column");
			}
		}
	}

	public int ZIndex
	{
		get
		{
			return zIndex;
		}
		set
		{
			if (zIndex != value)
			{
				zIndex = value;
				NotifyPropertyChanged("ZIndex");
			}
		}
	}

	public UITransform RenderTransform
	{
		get
		{
			return renderTransform;
		}
	}

	public Vector3 Rotation
	{
		get
		{
			return renderTransform.rotation;
		}
		set
		{
			if (renderTransform.rotation != value)
			{
				renderTransform.rotation = value;
				NotifyPropertyChanged("Rotation");
			}
		}
	}

	public Vector2 Scale
	{
		get
		{
			return renderTransform.scale;
		}
		set
		{
			if (renderTransform.scale != value)
			{
				renderTransform.scale = value;
				NotifyPropertyChanged("Scale");
			}
		}
	}

	public Vector2 Pivot
	{
		get
		{
			return renderTransform.pivot;
		}
		set
		{
			if (renderTransform.pivot != value)
			{
				renderTransform.pivot = value;
				NotifyPropertyChanged("Pivot");
			}
		}
	}

	public Vector2 Offset
	{
		get
		{
			return renderTransform.offset;
		}
		set
		{
			if (renderTransform.offset != value)
			{
				renderTransform.offset = value;
				NotifyPropertyChanged("Offset");
			}
		}
	}

	public float OffsetX
	{
		get
		{
			return renderTransform.offset.x;
		}
		set
		{
			Offset = new Vector2(value, renderTransform.offset.y);
		}
	}

	public float OffsetY
	{
		get
		{
			return renderTransform.offset.y;
		}
		set
		{
			Offset = new Vector2(renderTransform.offset.x, value);
		}
	}

	public Size RenderSize
	{
		get
		{
			return _renderSize;
		}
	}

	public Size DesiredSize
	{
		get
		{
			return desiredSize;
		}
	}

	public Rect FinalRect
	{
		get
		{
			return finalRect;
		}
	}

	public Vector2 RenderOffset
	{
		get
		{
			return renderOffset;
		}
	}

	public UIElement Parent
	{
		get
		{
			return parent;
		}
		set
		{
			parent = value;
		}
	}

	public UIRoot Root
	{
		get
		{
			return root;
		}
	}

	protected virtual void Awake()
	{
		throw new NotImplementedException();
	}

	protected virtual void Update()
	{
		throw new NotImplementedException();
	}

	protected virtual void OnDisable()
	{
		throw new NotImplementedException();
	}

	protected virtual void OnDestroy()
	{
		throw new NotImplementedException();
	}

	public virtual void AddChild(UIElement childToAdd)
	{
		throw new NotImplementedException();
	}

	public virtual void DestroyChild(UIElement childToDestroy)
	{
		throw new NotImplementedException();
	}

	public void Invalidate(InvalidateFlags flags)
	{
		invalidateFlags |= flags;
	}

	public void InvalidateMeasure()
	{
		Invalidate(InvalidateFlags.Measure);
	}

	public void InvalidateArrange()
	{
		Invalidate(InvalidateFlags.Arrange);
	}

	public void InvalidateRender()
	{
		Invalidate(InvalidateFlags.Render);
	}

	public void InvalidateMesh()
	{
		Invalidate(InvalidateFlags.Mesh);
	}

	public void InvalidateRecursive(InvalidateFlags flags, bool includeThis = true)
	{
		throw new NotImplementedException();
	}

	public void ForceUpdate()
	{
		throw new NotImplementedException();
	}

	public void Measure(Size availableSize)
	{
		throw new NotImplementedException();
	}

	public void Arrange(Rect finalRect)
	{
		throw new NotImplementedException();
	}

	public void Render(bool recursive)
	{
		throw new NotImplementedException();
	}

	protected virtual Size MeasureOverride(Size constraintSize)
	{
		throw new NotImplementedException();
	}

	protected virtual Size ArrangeOverride(Size arrangeSize)
	{
		throw new NotImplementedException();
	}

	protected virtual void RenderOverride()
	{
		throw new NotImplementedException();
	}

	protected virtual void BuildMesh(UIClipper.ClipStatus clipStatus)
	{
		throw new NotImplementedException();
	}

	public bool GetIsVisibleInHierarchy()
	{
		if (visibility != VisibilityType.Visible)
		{
			return false;
		}

		return parent == null || parent.GetIsVisibleInHierarchy();
	}

	protected void SkewVertices(Vector2 skew, List<Vector3> vertices)
	{
		throw new NotImplementedException();
	}

	protected void SkewVertices(Vector2 skew, Vector3[] vertices)
	{
		throw new NotImplementedException();
	}

	protected void OnCastShadowsChanged(bool castShadows)
	{
		throw new NotImplementedException();
	}

	protected void OnReceiveShadowsChanged(bool receiveShadows)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Runs every handler registered with PropertyChangedSubscriber&lt;T&gt; for this property on
	/// a type that this element is.
	/// </summary>
	protected void NotifyPropertyChanged(string propertyName)
	{
		List<KeyValuePair<Type, Action<UIElement>>> handlers;
		if (propertyChangedHandlers.TryGetValue(propertyName, out handlers))
		{
			for (int i = 0; i < handlers.Count; i++)
			{
				if (handlers[i].Key.IsInstanceOfType(this))
				{
					handlers[i].Value(this);
				}
			}
		}
	}

	internal static void AddPropertyChangedHandler(Type elementType, string propertyName, Action<UIElement> handler)
	{
		List<KeyValuePair<Type, Action<UIElement>>> handlers;
		if (!propertyChangedHandlers.TryGetValue(propertyName, out handlers))
		{
			handlers = new List<KeyValuePair<Type, Action<UIElement>>>();
			propertyChangedHandlers[propertyName] = handlers;
		}
		handlers.Add(new KeyValuePair<Type, Action<UIElement>>(elementType, handler));
	}
}
