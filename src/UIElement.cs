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
	/// <summary>
	/// Hidden keeps its room in the layout, while Collapsed and Gone give it up, as TakesRoom
	/// decides.
	/// </summary>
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

	/// <summary>
	/// Picks the edge that Offset is measured from; with Right or Bottom the sign of the offset
	/// flips in ApplyRenderTransform.
	/// </summary>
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

	/// <summary>
	/// Holds the pending work as bits, and several names share a bit: Measure, NeedsMeasure and
	/// RequiresMeasure are all 1. Layout is Measure plus Arrange, and All covers the twelve single
	/// bits.
	/// </summary>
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

	/// <summary>
	/// Maps a property name to (type, handler) pairs shared by all elements. A handler runs for an
	/// element only when the element is an instance of the paired type, and handlers run in
	/// registration order.
	/// </summary>
	private static Dictionary<string, List<KeyValuePair<Type, Action<UIElement>>>> propertyChangedHandlers = new Dictionary<string, List<KeyValuePair<Type, Action<UIElement>>>>();

	[SerializeField]
	protected VisibilityType visibility = VisibilityType.Visible;
	[SerializeField]
	protected RectOffset margin = new RectOffset();
	/// <summary>
	/// Read instead of margin when marginMode is Float.
	/// </summary>
	[SerializeField]
	protected Rect marginFloat;
	/// <summary>
	/// Only serialized, because MarginMode has no setter.
	/// </summary>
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
	/// <summary>
	/// NaN means no fixed size, so Limit keeps the measured or arranged value.
	/// </summary>
	[SerializeField]
	protected float width = float.NaN;
	[SerializeField]
	protected float height = float.NaN;
	[SerializeField]
	protected float minWidth;
	[SerializeField]
	protected float minHeight;
	/// <summary>
	/// Infinity means no upper limit.
	/// </summary>
	[SerializeField]
	protected float maxWidth = float.PositiveInfinity;
	[SerializeField]
	protected float maxHeight = float.PositiveInfinity;
	/// <summary>
	/// The base layout passes ignore these, but a change still triggers a new layout through the
	/// handlers registered in Awake.
	/// </summary>
	[SerializeField]
	protected int row;
	[SerializeField]
	protected int column;
	/// <summary>
	/// Orders siblings in GetChildElements, lower values first.
	/// </summary>
	[SerializeField]
	protected int zIndex;
	[SerializeField]
	protected UITransform renderTransform = new UITransform();

	/// <summary>
	/// Holds the size that ArrangeOverride returned; desiredSize is the Measure result with margins
	/// included, finalRect is the rectangle last given to Arrange, and renderOffset is the
	/// content's top-left corner in the parent's layout space.
	/// </summary>
	protected Size _renderSize;
	protected Size desiredSize;
	protected Rect finalRect;
	protected Vector2 renderOffset;
	/// <summary>
	/// Starts as All, so the first passes measure, arrange and render everything.
	/// </summary>
	protected InvalidateFlags invalidateFlags = InvalidateFlags.All;
	protected UIElement parent;
	protected UIRoot root;
	/// <summary>
	/// Keeps the available size of the last measure; Measure skips when it matches and the Measure
	/// bit is clear, and that bit starts set, so the first call always runs.
	/// </summary>
	private Size measuredAvailableSize = new Size(float.NaN, float.NaN);
	/// <summary>
	/// Static, so the base handlers in Awake are registered once for all elements, not once per
	/// element.
	/// </summary>
	private static bool baseSubscribersRegistered;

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
			// Assigning the same RectOffset again raises nothing, and edits made to the fields of
			// the current instance never pass through this setter.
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

	/// <summary>
	/// Goes through Offset, so the change is notified under the name Offset, not OffsetX.
	/// </summary>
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

	/// <summary>
	/// The root comes from the new parent: the parent itself if it is a UIRoot, else the parent's
	/// root. Setting null clears the parent but keeps the old root.
	/// </summary>
	public UIElement Parent
	{
		get
		{
			return parent;
		}
		set
		{
			parent = value;
			if (value != null)
			{
				root = value as UIRoot ?? value.root;
			}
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
		if (!baseSubscribersRegistered)
		{
			// On a layout property, a change invalidates measure and arrange (which Invalidate
			// carries up to the ancestors), plus render and mesh.
			string[] layoutProperties = { "Visibility", "Margin", "MarginFloat", "HorizontalAlignment", "VerticalAlignment", "Width", "Height", "MinWidth", "MinHeight", "MaxWidth", "MaxHeight", "Row", "Column" };
			foreach (string property in layoutProperties)
			{
				AddPropertyChangedHandler(typeof(UIElement), property, x => x.Invalidate(InvalidateFlags.Layout | InvalidateFlags.Render | InvalidateFlags.Mesh));
			}
			// Visibility gets a second handler that marks every descendant, but not the element
			// itself, for render and mesh, so the children redraw as well.
			AddPropertyChangedHandler(typeof(UIElement), "Visibility", x => x.InvalidateRecursive(InvalidateFlags.Render | InvalidateFlags.Mesh, false));

			// Transform-only properties cause no new layout, but the element and all its
			// descendants redraw, since their placement follows this transform.
			string[] transformProperties = { "ZIndex", "Rotation", "Scale", "Pivot", "Offset", "HorizontalOffset", "VerticalOffset" };
			foreach (string property in transformProperties)
			{
				AddPropertyChangedHandler(typeof(UIElement), property, x => x.InvalidateRecursive(InvalidateFlags.RenderTransform | InvalidateFlags.Render | InvalidateFlags.Mesh, true));
			}
			baseSubscribersRegistered = true;
		}

		// Falls back to the scene hierarchy when AddChild has not set a parent; a parent
		// GameObject without a UIElement leaves it null.
		if (parent == null && transform.parent != null)
		{
			parent = transform.parent.GetComponent<UIElement>();
		}

		// Starts at this element itself, so a UIRoot finds itself; the walk stops at the first
		// UIRoot or at the top of the scene, and does nothing if a root was already set.
		for (Transform t = transform; t != null && root == null; t = t.parent)
		{
			root = t.GetComponent<UIRoot>();
		}
	}

	/// <summary>
	/// Invalidating All also sends measure and arrange to the parents, so they lay out again with
	/// this element included; OnDisable does the same for its removal.
	/// </summary>
	protected virtual void OnEnable()
	{
		Invalidate(InvalidateFlags.All);
	}

	/// <summary>
	/// An element that is not a child of another lays itself out: it takes the size it asks for.
	/// The elements under a UIRoot are laid out by the root.
	/// </summary>
	protected virtual void Update()
	{
		// Runs every frame for a parentless element that is not a root; the cached checks in
		// Measure, Arrange and Render skip the override calls when nothing was invalidated.
		if (parent == null && !(this is UIRoot))
		{
			UpdateLayout(new Size(float.PositiveInfinity, float.PositiveInfinity));
		}
	}

	protected virtual void OnDisable()
	{
		Invalidate(InvalidateFlags.All);
	}

	/// <summary>
	/// Lets the parent lay out again without this element.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (parent != null)
		{
			parent.Invalidate(InvalidateFlags.Layout);
		}
	}

	/// <summary>
	/// Sets Parent before moving the transform, so the child's root follows the new parent; only
	/// this element's layout is invalidated, not the child's own flags.
	/// </summary>
	public virtual void AddChild(UIElement childToAdd)
	{
		childToAdd.Parent = this;
		childToAdd.transform.parent = transform;
		Invalidate(InvalidateFlags.Layout);
	}

	/// <summary>
	/// The layout link is cleared only if it points here. Unity defers Destroy to the end of the
	/// frame, so until then the child can still appear in GetChildElements.
	/// </summary>
	public virtual void DestroyChild(UIElement childToDestroy)
	{
		if (childToDestroy.Parent == this)
		{
			childToDestroy.Parent = null;
		}
		Destroy(childToDestroy.gameObject);
		Invalidate(InvalidateFlags.Layout);
	}

	/// <summary>
	/// Sets the flags; a measure or arrange is asked of the parents as well, since their layout
	/// follows from this element's size.
	/// </summary>
	public void Invalidate(InvalidateFlags flags)
	{
		// Flags accumulate until the pass that owns a bit clears it.
		invalidateFlags |= flags;
		// Only Measure and Arrange climb: Invalidate(Measure | Mesh) sets both bits here but only
		// Measure on each ancestor, up to the top.
		if ((flags & InvalidateFlags.Layout) != 0 && parent != null)
		{
			parent.Invalidate(flags & InvalidateFlags.Layout);
		}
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

	/// <summary>
	/// With includeThis false only the descendants are marked; the children themselves are always
	/// included.
	/// </summary>
	public void InvalidateRecursive(InvalidateFlags flags, bool includeThis = true)
	{
		if (includeThis)
		{
			Invalidate(flags);
		}

		foreach (UIElement child in GetChildElements())
		{
			child.InvalidateRecursive(flags, true);
		}
	}

	/// <summary>
	/// Runs the layout passes now: those of the whole root for an element under one, else this
	/// element's own.
	/// </summary>
	public void ForceUpdate()
	{
		// Lays out the whole tree from the root's LayoutSize, which reaches this element. The root
		// != this test stops a UIRoot, whose root is itself, from calling itself.
		if (root != null && root != this)
		{
			root.ForceUpdate();
		}
		else
		{
			UpdateLayout(LayoutSize());
		}
	}

	/// <summary>
	/// Infinite by default, so the element is sized to its content; an override can return a fixed
	/// area.
	/// </summary>
	protected virtual Size LayoutSize()
	{
		return new Size(float.PositiveInfinity, float.PositiveInfinity);
	}

	protected void UpdateLayout(Size availableSize)
	{
		Measure(availableSize);
		// An infinite axis falls back to the desired size: available (infinity, 300) with desired
		// (120, 40) arranges at (0, 0, 120, 300).
		float w = float.IsInfinity(availableSize.width) ? desiredSize.width : availableSize.width;
		float h = float.IsInfinity(availableSize.height) ? desiredSize.height : availableSize.height;
		Arrange(new Rect(0f, 0f, w, h));
		Render(true);
	}

	/// <summary>
	/// Sets DesiredSize: what MeasureOverride asks for inside the margins, with Width/Height and
	/// the min/max limits (definition units) applied, plus the margins. A collapsed or inactive
	/// element asks for nothing.
	/// </summary>
	public void Measure(Size availableSize)
	{
		// Skipped when nothing asked for a measure and the space offered is the same as last time.
		if ((invalidateFlags & InvalidateFlags.Measure) == 0 && availableSize == measuredAvailableSize)
		{
			return;
		}
		// The bit and the cached size are updated before the early exit, so a collapsed element
		// stays at zero until it is invalidated or offered a new size.
		invalidateFlags &= ~InvalidateFlags.Measure;
		measuredAvailableSize = availableSize;

		// Collapsed, Gone or an inactive GameObject takes no room, but Hidden still does.
		if (!TakesRoom())
		{
			desiredSize = Size.Zero;
			return;
		}

		Rect m = MarginInPixels();
		// Takes the margins off first, floored at zero: 200 available with margins 10 and 20
		// leaves 170 for the content. The limits apply again to the result below, so an override
		// that asks for more than MaxWidth is cut back.
		Size constraint = new Size(Mathf.Max(0f, availableSize.width - m.x - m.width), Mathf.Max(0f, availableSize.height - m.y - m.height));
		constraint.width = Limit(constraint.width, width, minWidth, maxWidth);
		constraint.height = Limit(constraint.height, height, minHeight, maxHeight);

		Size size = MeasureOverride(constraint);
		size.width = Limit(size.width, width, minWidth, maxWidth);
		size.height = Limit(size.height, height, minHeight, maxHeight);
		// Adds the margins back: content 120 with margins 10 and 20 gives a desired width of 150.
		desiredSize = new Size(size.width + m.x + m.width, size.height + m.y + m.height);
	}

	/// <summary>
	/// Places the element in finalRect (the parent's layout space, y down): the margins are taken
	/// off, a non-stretched element gets its desired size and is aligned, and ArrangeOverride gives
	/// the render size.
	/// </summary>
	public void Arrange(Rect finalRect)
	{
		// Skipped when not invalidated and placed into the same rectangle as before.
		if ((invalidateFlags & InvalidateFlags.Arrange) == 0 && finalRect == this.finalRect)
		{
			return;
		}
		invalidateFlags &= ~InvalidateFlags.Arrange;
		this.finalRect = finalRect;
		// Keeps the old size and offset to detect a resize or move at the end.
		Size oldSize = _renderSize;
		Vector2 oldOffset = renderOffset;

		if (!TakesRoom())
		{
			_renderSize = Size.Zero;
			// A collapsed element keeps a zero size at the corner of the rectangle.
			renderOffset = new Vector2(finalRect.x, finalRect.y);
		}
		else
		{
			Rect m = MarginInPixels();
			Size available = new Size(Mathf.Max(0f, finalRect.width - m.x - m.width), Mathf.Max(0f, finalRect.height - m.y - m.height));
			Size arrangeSize = available;
			if (horizontalAlignment != HorizontalAlignmentType.Stretch)
			{
				// A non-stretched axis gets its desired content size, capped by the space: desired
				// 150 with margins 30 gives 120, inside 170 available.
				arrangeSize.width = Mathf.Min(available.width, Mathf.Max(0f, desiredSize.width - m.x - m.width));
			}
			if (verticalAlignment != VerticalAlignmentType.Stretch)
			{
				arrangeSize.height = Mathf.Min(available.height, Mathf.Max(0f, desiredSize.height - m.y - m.height));
			}
			// Width and the min/max limits win over the available space, so a fixed Width can be
			// larger than the room given.
			arrangeSize.width = Limit(arrangeSize.width, width, minWidth, maxWidth);
			arrangeSize.height = Limit(arrangeSize.height, height, minHeight, maxHeight);

			_renderSize = ArrangeOverride(arrangeSize);

			// Splits the leftover space by alignment: Left/Top get 0, Right/Bottom all of it,
			// Center and Stretch half. With 170 available and 120 rendered, Center places the
			// element 25 in.
			float x = available.width - _renderSize.width;
			float y = available.height - _renderSize.height;
			x = horizontalAlignment == HorizontalAlignmentType.Left ? 0f : (horizontalAlignment == HorizontalAlignmentType.Right ? x : x * 0.5f);
			y = verticalAlignment == VerticalAlignmentType.Top ? 0f : (verticalAlignment == VerticalAlignmentType.Bottom ? y : y * 0.5f);
			// The offset is in the parent's layout space with the margin included: finalRect.x 0,
			// left margin 10 and leftover 25 give 35.
			renderOffset = new Vector2(finalRect.x + m.x + x, finalRect.y + m.y + y);
		}

		// Only an actual move or resize redraws the element and its subtree.
		if (_renderSize != oldSize || renderOffset != oldOffset)
		{
			InvalidateRecursive(InvalidateFlags.Render | InvalidateFlags.Mesh, true);
		}
	}

	/// <summary>
	/// Places the transform from the arranged rectangle and render transform, runs RenderOverride
	/// and BuildMesh when something was invalidated, then renders the children when asked (or when
	/// RenderRecursive is set).
	/// </summary>
	public void Render(bool recursive)
	{
		// RenderRecursive makes even a non-recursive call render the children, after first marking
		// every descendant for Render.
		bool renderChildren = recursive || (invalidateFlags & InvalidateFlags.RenderRecursive) != 0;
		if ((invalidateFlags & InvalidateFlags.RenderRecursive) != 0)
		{
			InvalidateRecursive(InvalidateFlags.Render, false);
		}

		// Any pending bit other than Measure and Arrange causes a full redraw; the clear keeps
		// only those two bits, which the layout passes own.
		if ((invalidateFlags & ~InvalidateFlags.Layout) != 0)
		{
			invalidateFlags &= InvalidateFlags.Layout;
			ApplyRenderTransform();
			RenderOverride();
			// Runs after ApplyRenderTransform, so the transform is already placed when the mesh is
			// built.
			BuildMesh(UIClipper.GetClipStatus(this));
		}

		if (renderChildren)
		{
			// Pushed before any child renders and popped after all of them, so the clip applies to
			// the whole subtree but not to this element's siblings.
			Vector2[] clipPolygon = ChildClipPolygon();
			if (clipPolygon != null)
			{
				UIManager.ClippingStack.Push(clipPolygon);
			}

			foreach (UIElement child in GetChildElements())
			{
				// The root is refreshed on each render, so children moved under another tree pick
				// up that tree's root.
				child.root = this as UIRoot ?? root;
				child.Render(true);
			}

			if (clipPolygon != null)
			{
				UIManager.ClippingStack.Pop();
			}
		}
	}

	/// <summary>
	/// By default an element lays its child elements over each other and asks for the largest.
	/// </summary>
	protected virtual Size MeasureOverride(Size constraintSize)
	{
		// Every child gets the full constraint; an element with no children asks for zero.
		Size size = Size.Zero;
		foreach (UIElement child in GetChildElements())
		{
			child.Measure(constraintSize);
			size.width = Mathf.Max(size.width, child.DesiredSize.width);
			size.height = Mathf.Max(size.height, child.DesiredSize.height);
		}
		return size;
	}

	protected virtual Size ArrangeOverride(Size arrangeSize)
	{
		foreach (UIElement child in GetChildElements())
		{
			// Each child gets the whole arranged area at (0, 0) and aligns inside it by its own
			// settings.
			child.Arrange(new Rect(0f, 0f, arrangeSize.width, arrangeSize.height));
		}
		return arrangeSize;
	}

	protected virtual void RenderOverride()
	{
	}

	/// <summary>
	/// An element with nothing to draw builds no mesh.
	/// </summary>
	protected virtual void BuildMesh(UIClipper.ClipStatus clipStatus)
	{
	}

	/// <summary>
	/// The clip polygon (world space) that this element puts on the clipping stack for its
	/// children, or null.
	/// </summary>
	protected virtual Vector2[] ChildClipPolygon()
	{
		return null;
	}

	/// <summary>
	/// The child elements: the UIElement of each child GameObject, in order of ZIndex, then of the
	/// hierarchy.
	/// </summary>
	internal List<UIElement> GetChildElements()
	{
		// Insertion sort by ZIndex: a child goes after every earlier one with an equal or lower
		// value, so ties keep hierarchy order. ZIndex 2, 0, 2 gives 0, 2, 2, with the two 2s in
		// their original order.
		List<UIElement> elements = new List<UIElement>();
		for (int i = 0; i < transform.childCount; i++)
		{
			UIElement element = transform.GetChild(i).GetComponent<UIElement>();
			if (element != null)
			{
				// Fills a missing layout parent from the hierarchy, but leaves root unchanged.
				if (element.parent == null)
				{
					element.parent = this;
				}
				int index = elements.Count;
				while (index > 0 && elements[index - 1].zIndex > element.zIndex)
				{
					index--;
				}
				elements.Insert(index, element);
			}
		}
		return elements;
	}

	/// <summary>
	/// The rectangle of the element in its own transform space: the render size around the pivot.
	/// </summary>
	internal Rect LocalRect()
	{
		// Pivot (0.5, 0.5) on a 100 by 40 size gives (-50, -20, 100, 40).
		return new Rect(-renderTransform.pivot.x * _renderSize.width, -renderTransform.pivot.y * _renderSize.height, _renderSize.width, _renderSize.height);
	}

	private bool TakesRoom()
	{
		return visibility != VisibilityType.Collapsed && visibility != VisibilityType.Gone && gameObject.activeSelf;
	}

	/// <summary>
	/// The margin in pixels as x = left, y = top, width = right, height = bottom.
	/// </summary>
	private Rect MarginInPixels()
	{
		// Float mode reads marginFloat's xMin, yMin, xMax and yMax in that order, while Int mode
		// reads the RectOffset; both pass every value through UIUtility.AdjustForDefinition.
		if (marginMode == MarginModes.Float)
		{
			return new Rect(UIUtility.AdjustForDefinition(marginFloat.xMin), UIUtility.AdjustForDefinition(marginFloat.yMin), UIUtility.AdjustForDefinition(marginFloat.xMax), UIUtility.AdjustForDefinition(marginFloat.yMax));
		}
		return new Rect(UIUtility.AdjustForDefinition((float)margin.left), UIUtility.AdjustForDefinition((float)margin.top), UIUtility.AdjustForDefinition((float)margin.right), UIUtility.AdjustForDefinition((float)margin.bottom));
	}

	/// <summary>
	/// A fixed value (not NaN) replaces the input, then the result is clamped between min and max,
	/// with min winning. In adjusted units: value 300, fixed NaN, min 0, max 250 gives 250; min 80
	/// with max 50 gives 80.
	/// </summary>
	private static float Limit(float value, float fixedValue, float min, float max)
	{
		if (!float.IsNaN(fixedValue))
		{
			value = UIUtility.AdjustForDefinition(fixedValue);
		}
		return Mathf.Max(UIUtility.AdjustForDefinition(min), Mathf.Min(value, UIUtility.AdjustForDefinition(max)));
	}

	/// <summary>
	/// The transform sits at the pivot of the render rectangle, placed from the parent's top-left
	/// corner (y up in the transform, y down in the layout), moved by Offset from the chosen edges.
	/// A root or an element without a parent keeps the transform the scene gave it.
	/// </summary>
	private void ApplyRenderTransform()
	{
		if (parent == null || this is UIRoot)
		{
			return;
		}

		Vector2 pivot = renderTransform.pivot;
		Vector2 parentPivot = parent.renderTransform.pivot;
		// Offset pushes away from the chosen edge, so Right or Bottom flips its sign.
		float offsetX = horizontalOffset == HorizontalOffsetType.Left ? renderTransform.offset.x : -renderTransform.offset.x;
		float offsetY = verticalOffset == VerticalOffsetType.Top ? renderTransform.offset.y : -renderTransform.offset.y;
		// Starts at the parent's left edge (the parent's pivot is at its origin), then adds the
		// layout offset and this element's pivot. A parent 200 wide with pivot 0.5, renderOffset.x
		// 35, and pivot 0.5 on width 120 give -100 + 35 + 60 = -5.
		float x = -parentPivot.x * parent._renderSize.width + renderOffset.x + offsetX + pivot.x * _renderSize.width;
		// Flips from layout (y down) to transform (y up), starting at the parent's top edge. A
		// parent 100 high with pivot 0.5, renderOffset.y 10, and pivot 0.5 on height 40 give 50 -
		// 10 - 20 = 20.
		float y = (1f - parentPivot.y) * parent._renderSize.height - renderOffset.y - offsetY - (1f - pivot.y) * _renderSize.height;
		// Keeps the z the scene gave the transform.
		transform.localPosition = new Vector3(x, y, transform.localPosition.z);
		transform.localRotation = Quaternion.Euler(renderTransform.rotation);
		transform.localScale = new Vector3(renderTransform.scale.x, renderTransform.scale.y, 1f);
	}

	public bool GetIsVisibleInHierarchy()
	{
		// Hidden, Collapsed and Gone all count as not visible; the active state of the GameObject
		// is not checked here.
		if (visibility != VisibilityType.Visible)
		{
			return false;
		}

		return parent == null || parent.GetIsVisibleInHierarchy();
	}

	/// <summary>
	/// Shears the vertices: skew.x (degrees) moves x along y, skew.y moves y along x.
	/// </summary>
	protected void SkewVertices(Vector2 skew, List<Vector3> vertices)
	{
		for (int i = 0; i < vertices.Count; i++)
		{
			vertices[i] = Skew(skew, vertices[i]);
		}
	}

	protected void SkewVertices(Vector2 skew, Vector3[] vertices)
	{
		for (int i = 0; i < vertices.Length; i++)
		{
			vertices[i] = Skew(skew, vertices[i]);
		}
	}

	private static Vector3 Skew(Vector2 skew, Vector3 v)
	{
		// Both shears use the original coordinates, with the tangent of each angle as the factor:
		// skew.x 45 moves a vertex at y 10 by 10 in x. Angles near 90 give very large factors.
		return new Vector3(v.x + v.y * Mathf.Tan(skew.x * Mathf.Deg2Rad), v.y + v.x * Mathf.Tan(skew.y * Mathf.Deg2Rad), v.z);
	}

	protected void OnCastShadowsChanged(bool castShadows)
	{
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		// Does nothing when this GameObject has no MeshRenderer.
		if (meshRenderer != null)
		{
			meshRenderer.castShadows = castShadows;
		}
	}

	protected void OnReceiveShadowsChanged(bool receiveShadows)
	{
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		if (meshRenderer != null)
		{
			meshRenderer.receiveShadows = receiveShadows;
		}
	}

	/// <summary>
	/// Runs every handler registered with PropertyChangedSubscriber&lt;T&gt; for this property on
	/// a type that this element is.
	/// </summary>
	protected void NotifyPropertyChanged(string propertyName)
	{
		List<KeyValuePair<Type, Action<UIElement>>> handlers;
		// A name nobody registered for does nothing.
		if (propertyChangedHandlers.TryGetValue(propertyName, out handlers))
		{
			for (int i = 0; i < handlers.Count; i++)
			{
				// Checks the type for each handler, so one registered for UIElement runs on every
				// element and one for a subclass runs only on that subclass and types derived from
				// it.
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
		// Duplicates are not checked, so adding the same pair twice runs it twice; the static flag
		// in Awake keeps each new element from adding the base handlers again.
		handlers.Add(new KeyValuePair<Type, Action<UIElement>>(elementType, handler));
	}
}
