/*
 * Stacks its children along one axis, and can optionally turn them into viewport-sized pages or
 * let the user drag them into a new order. MeasureOverride sizes the panel as the sum of the
 * children along the axis and their maximum across it. ArrangeOverride places each child right
 * after the previous one. With pagination on under a UIScrollViewer, each child's min and max size
 * are pinned to the viewport, both when the property changes and after every render. With
 * drag-to-reorder on, Update watches the root's drag control: during a drag it picks a target slot
 * and eases siblings aside, and on release it rewrites the offsets and moves the dragged child to
 * that slot.
 */
using UnityEngine;
using System.Collections.Generic;
using ZALVATIA;

/// <summary>
/// Arranges all elements in a single direction.  Elements will render sequentially in the given <c>Orientation</c>.
/// </summary>
public sealed class UIStackPanel : UIPanel
{
    /// <summary>
    /// The orientation type.
    /// </summary>
    public enum OrientationType
    {
        /// <summary>
        /// Render child elements along the x axis, starting from the left of the frame, moving to the right.
        /// </summary>
        Horizontal,
        /// <summary>
        /// Render child elements along the y axis, starting from the top of the frame, moving to the bottom.
        /// </summary>
        Vertical
    }
    
    #region Class Members

    /// <summary>
    /// Stacking axis, read by measure and arrange; a change triggers arrange and render
    /// invalidation through the subscriber registered in Awake.
    /// </summary>
    [SerializeField]
    protected OrientationType orientation = OrientationType.Vertical;
    [SerializeField]
    protected bool paginate;
    [SerializeField]
    protected bool dragToReorder;
    /// <summary>
    /// Drag control taken from the root while a drag is active; it is kept after release so the
    /// drop can be processed on the next frame.
    /// </summary>
    private UIDragControl observedDragControl;
    /// <summary>
    /// Slot where the dragged child would land, recomputed every frame during a drag; -1 means no
    /// candidate and blocks the reorder on release.
    /// </summary>
    private int newChildIndex;
    /// <summary>
    /// Set while a drag is seen and cleared once a drop has been processed, so each drag reorders
    /// at most once.
    /// </summary>
    private bool checkForReorder;
    #endregion

    #region Class Interface

    /// <summary>
    /// Gets or sets the orientation of the stack.
    /// </summary>
    public OrientationType Orientation
    {
        get { return this.orientation; }
        set
        {
            if (this.orientation != value)
            {
                this.orientation = value;
                NotifyPropertyChanged("Orientation");
            }
        }
    }

    /// <summary>
    /// Gets or sets whether to paginate the element, meaning each element will resize to the viewport if applicable and the panel orientation is the same.
    /// This is useful when filled with UIImage elements to enable scroll-to-navigate.
    /// </summary>
    public bool Paginate
    {
        get { return this.paginate; }
        set
        {
            if (this.paginate != value)
            {
                this.paginate = value;
                NotifyPropertyChanged("Paginate");
            }
        }
    }

    /// <summary>
    /// Gets or sets whether to drag and drop to reorder child elements.
    /// </summary>
    public bool DragToReorder
    {
        get { return this.dragToReorder; }
        set
        {
            if (this.dragToReorder != value)
            {
                this.dragToReorder = value;
                NotifyPropertyChanged("DragToReorder");
            }
        }
    }

    /// <summary>
    /// Called by the NotifyPropertyChanged handler when the Pagination property gets changed.
    /// </summary>
    protected void OnPaginationChanged()
    {
        // With pagination on under a UIScrollViewer, every child is pinned to one viewport page.
        // Otherwise the limits are reset to 0 and infinity, which also happens when pagination is
        // on but the parent is not a scroll viewer. Example: a 640 x 960 viewport with
        // DefinitionScalar 2 fixes each child at 320 x 480.
        UIScrollViewer parentScrollViewer = this.parent as UIScrollViewer;
        for (int i = 0; i < this.children.Count; i++)
        {
            UIElement child = this.children[i];

            if (child == null) { continue; }

            if (this.paginate && parentScrollViewer)
            {
                child.MinWidth = parentScrollViewer.ViewportSize.width / UIManager.DefinitionScalar;
                child.MinHeight = parentScrollViewer.ViewportSize.height / UIManager.DefinitionScalar;
                child.MaxWidth = parentScrollViewer.ViewportSize.width / UIManager.DefinitionScalar;
                child.MaxHeight = parentScrollViewer.ViewportSize.height / UIManager.DefinitionScalar;
            }
            else
            {
                child.MinWidth = 0.0f;
                child.MinHeight = 0.0f;
                child.MaxWidth = float.PositiveInfinity;
                child.MaxHeight = float.PositiveInfinity;
            }
        }

        // The limits changed, so definition, measure and arrange all have to run again.
        this.Invalidate((InvalidateFlags.Definition | InvalidateFlags.Measure | InvalidateFlags.Arrange));
    }
    #endregion

    #region Unity Interface

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // The subscribers act for the whole type and are guarded by a static flag bit, so only the
        // first panel to wake registers them and later panels skip this block.
        if ((UIElement.propertyChangedSubscriberFlags & UIElement.PropertyChangedSubscriberFlags.UIStackPanel) == 0x0)
        {
            /* Orientation change subscriber */
            new PropertyChangedSubscriber<UIStackPanel>("Orientation").Do(
                delegate(UIStackPanel x) { x.Invalidate(UIElement.InvalidateFlags.Arrange | UIElement.InvalidateFlags.Render); });
            
            /* Pagination change subscriber */
            new PropertyChangedSubscriber<UIStackPanel>("Paginate").Do(
                delegate(UIStackPanel x) { x.OnPaginationChanged(); });

            UIElement.propertyChangedSubscriberFlags |= UIElement.PropertyChangedSubscriberFlags.UIStackPanel;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (this.dragToReorder && this.root)
        {
            // A non-drag input control counts as the drop, handled only if an earlier frame saw
            // the drag and found a slot.
            UIDragControl rootDragControl = this.root.InputControl as UIDragControl;

            if (rootDragControl == null)
            {
                if (this.checkForReorder && (this.newChildIndex != -1))
                {
                    UIElement dragTarget = this.observedDragControl.DragTarget;

                    if (dragTarget)
                    {
                        /* find observed target child */
                        int currentIndex = -1;
                        List<Vector2> targetChildrenOffset = new List<Vector2>();
                        List<int> targetChildrenIndices = new List<int>();
                        // Index of the dragged element among the children, or -1 if it is not one
                        // of them.
                        for (int child = 0; child < this.children.Count; child++)
                        {
                            UIElement element = this.children[child];
                            if (object.ReferenceEquals(dragTarget, element))
                            {
                                currentIndex = child;
                                break;
                            }
                        }

                        /* swap indices and calculate offsets */
                        for (int child = 0; child < this.children.Count; child++)
                        {
                            // Maps each current index to its index after the move; only children
                            // between the old and new slots shift, by one toward the vacated slot.
                            // Example: dragging child 0 of A,B,C,D to slot 2 gives [2,0,1,3], that
                            // is B,C,A,D; dragging child 3 to slot 1 gives [0,2,3,1], that is
                            // A,D,B,C.
                            int targetIndex = child;
                            if (child >= Mathf.Min(this.newChildIndex, currentIndex) && child <= Mathf.Max(this.newChildIndex, currentIndex))
                            {
                                if (currentIndex == child) { targetIndex = this.newChildIndex; }
                                else if (currentIndex < this.newChildIndex)
                                {
                                    if (this.newChildIndex < child) { targetIndex = child + 1; }
                                    else if (this.newChildIndex >= child) { targetIndex = child - 1; }
                                }
                                else
                                {
                                    if (this.newChildIndex <= child) { targetIndex = child + 1; }
                                    else if (this.newChildIndex > child) { targetIndex = child - 1; }
                                }
                            }

                            targetChildrenIndices.Add(targetIndex);
                        }

                        for (int child = 0; child < this.children.Count; child++)
                        {
                            UIElement element = this.children[child];
                            // Where the child currently appears: its laid-out position plus any
                            // feedback offset.
                            Vector2 oldOffset = element.RenderOffset + element.Offset;
                            Vector2 offsetResult = Vector2.zero;
                            // New position along the axis: the full extent (size plus both
                            // margins) of every child that will come before this one, plus this
                            // child's own leading margin.
                            for (int targetIndex = 0; targetIndex < targetChildrenIndices[child]; targetIndex++)
                            {
                                for (int i = 0; i < targetChildrenIndices.Count; i++)
                                {
                                    if (targetChildrenIndices[i] == targetIndex)
                                    {
                                        if (this.orientation == OrientationType.Horizontal)
                                        {
                                            offsetResult.x += this.children[i].RenderSize.width + this.children[i].Margin.left + this.children[i].Margin.right;
                                        }
                                        else
                                        {
                                            offsetResult.y += this.children[i].RenderSize.height + this.children[i].Margin.top + this.children[i].Margin.bottom;
                                        }

                                        break;
                                    }
                                }
                            }

                            if (this.orientation == OrientationType.Horizontal)
                            {
                                offsetResult.x += element.Margin.left;
                            }
                            else
                            {
                                offsetResult.y += element.Margin.top;
                            }

                            // Old minus new, so once the child's laid-out position equals
                            // offsetResult, RenderOffset + Offset still gives the old on-screen
                            // position.
                            targetChildrenOffset.Add(oldOffset - offsetResult);
                        }

                        /* apply offsets */
                        for (int child = 0; child < this.children.Count; child++)
                        {
                            this.children[child].Offset = targetChildrenOffset[child];

                            /* If applicable, update the release offset if we make this release work with simple drags */
                            if (child == currentIndex)
                            {
                                this.observedDragControl.ReleaseOffset = targetChildrenOffset[child];
                            }
                        }

                        /* reorder */
                        if (currentIndex != this.newChildIndex)
                        {
                            // Removing and then inserting at newChildIndex yields the order mapped
                            // above: removing A from A,B,C,D leaves B,C,D, and inserting at 2
                            // gives B,C,A,D.
                            this.RemoveChild(dragTarget);
                            this.InsertChild(this.newChildIndex, dragTarget);

                            // Sent only when the order actually changed; a missing receiver is not
                            // an error.
                            this.SendMessage("OnReordered", SendMessageOptions.DontRequireReceiver);
                        }

                        this.checkForReorder = false;

                        /* Invalidate */
                        this.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Arrange);
                        // Returning skips this frame's feedback pass and leaves newChildIndex
                        // untouched.
                        return;
                    }
                }
            }
            else
            {
                // A drag is active: remember its control for the drop and arm the reorder check.
                this.observedDragControl = rootDragControl as UIDragControl;
                this.checkForReorder = true;
            }

            // Recomputed from scratch every frame, and stays -1 unless the dragged element is
            // found among the children.
            this.newChildIndex = -1;

            // Runs during a drag, and also after a drop that did not reorder, as long as the
            // stored control still has a drag target.
            if (this.observedDragControl)
            {
                UIElement dragTarget = this.observedDragControl.DragTarget;
                if (dragTarget)
                {
                    /* find observed target child */
                    int currentIndex = -1;
                    for (int child = 0; child < this.children.Count; child++)
                    {
                        UIElement element = this.children[child];
                        if (object.ReferenceEquals(dragTarget, element))
                        {
                            currentIndex = child;
                            break;
                        }
                    }

                    // Starts at the current slot and widens toward the furthest sibling the
                    // dragged element has passed.
                    this.newChildIndex = currentIndex;
                    if (currentIndex != -1)
                    {
                        /* calculate potential new index and move children aside as visual feedback */
                        Size dragTargetSize = dragTarget.RenderSize;
                        if (this.orientation == OrientationType.Vertical)
                        {
                            for (int child = 0; child < this.children.Count; child++)
                            {
                                UIElement element = this.children[child];
                                Vector2 newOffset = Vector2.zero;

                                if (child < currentIndex)
                                {
                                    // The code treats offsets as increasing with child index. An
                                    // earlier sibling is passed when the dragged element's top
                                    // edge moves above the sibling's midpoint; it is pushed by the
                                    // dragged height plus bottom margin, and the smallest passed
                                    // index wins. Example: with 100-high items at 0, 100 and 200,
                                    // dragging item 2 up to 40 passes item 1 (midpoint 150) and
                                    // item 0 (midpoint 50), giving slot 0.
                                    if ((dragTarget.RenderOffset.y + dragTarget.Offset.y) < (element.RenderOffset.y + (element.RenderSize.height * 0.5f)))
                                    {
                                        newOffset.y = dragTargetSize.height + dragTarget.Margin.bottom;
                                        this.newChildIndex = Mathf.Min(this.newChildIndex, child);
                                    }
                                }
                                else if (child > currentIndex)
                                {
                                    // A later sibling is passed when the dragged element's bottom
                                    // edge goes beyond its midpoint; it is pulled back by the
                                    // dragged height plus top margin, and the largest passed index
                                    // wins.
                                    if ((dragTarget.RenderOffset.y + dragTarget.Offset.y + dragTargetSize.height) > (element.RenderOffset.y + (element.RenderSize.height * 0.5f)))
                                    {
                                        newOffset.y = -(dragTargetSize.height + dragTarget.Margin.top);
                                        this.newChildIndex = Mathf.Max(this.newChildIndex, child);
                                    }
                                }

                                // The dragged child is left alone, and siblings already at their
                                // target offset are not touched.
                                if (child != currentIndex)
                                {
                                    if (newOffset.y != element.Offset.y)
                                    {
                                        element.InvalidateRecursive(UIElement.InvalidateFlags.Definition | UIElement.InvalidateFlags.Render, false);
                                        // Eases toward the target by min(1, deltaTime * 10) of the
                                        // remaining gap, about a sixth per frame at 60 frames per
                                        // second; frames longer than a tenth of a second snap
                                        // straight to it.
                                        element.Offset = Vector2.Lerp(element.Offset, newOffset, Mathf.Min(1.0f, Time.deltaTime * 10.0f));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Same checks on x, using widths and left/right margins; unlike the
                            // vertical branch, this one only invalidates the element's render.
                            for (int child = 0; child < this.children.Count; child++)
                            {
                                UIElement element = this.children[child];
                                Vector2 newOffset = Vector2.zero;

                                if (child < currentIndex)
                                {
                                    if ((dragTarget.RenderOffset.x + dragTarget.Offset.x) < (element.RenderOffset.x + (element.RenderSize.width * 0.5f)))
                                    {
                                        newOffset.x = dragTargetSize.width + dragTarget.Margin.right;
                                        this.newChildIndex = Mathf.Min(this.newChildIndex, child);
                                    }
                                }
                                else if (child > currentIndex)
                                {
                                    if ((dragTarget.RenderOffset.x + dragTarget.Offset.x + dragTargetSize.width) > (element.RenderOffset.x + (element.RenderSize.width * 0.5f)))
                                    {
                                        newOffset.x = -(dragTargetSize.width + dragTarget.Margin.left);
                                        this.newChildIndex = Mathf.Max(this.newChildIndex, child);
                                    }
                                }

                                if (child != currentIndex)
                                {
                                    if (newOffset.x != element.Offset.x)
                                    {
                                        element.InvalidateRender();
                                        element.Offset = Vector2.Lerp(element.Offset, newOffset, Mathf.Min(1.0f, Time.deltaTime * 10.0f));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region Template Interface

    /// <summary>
    /// Measures the override.
    /// </summary>
    /// <returns>The override.</returns>
    /// <param name="constraint">Constraint.</param>
    protected override Size MeasureOverride(Size constraint)
    {
        // Sum of the children's desired sizes along the axis and the largest across it. Example:
        // vertical children wanting 100 x 40 and 80 x 60 give 100 x 100.
        Size desiredSize = new Size();
        Size measureConstraint = constraint;
        
        /* Measure constrained for our orienation */
        bool isHorizontal = this.orientation == OrientationType.Horizontal;
        // Unbounded along the stacking axis, so each child reports its natural length there
        // instead of a share of the space.
        if (isHorizontal) { measureConstraint.width = float.PositiveInfinity; }
        else { measureConstraint.height = float.PositiveInfinity; }

        for (int i = 0; i < this.children.Count; i++)
        {
            UIElement child = this.children[i];
            // Null entries are skipped in measure, arrange and pagination alike.
            if (child == null) { continue; }

            /* Ask the child how big it wants to be in the given orientation */
            child.Measure(measureConstraint);

            /* Append using orientation */
            Size childDesiredSize = child.DesiredSize;
            if (isHorizontal)
            {
                desiredSize.width += childDesiredSize.width;
                desiredSize.height = Mathf.Max(desiredSize.height, childDesiredSize.height);
            }
            else
            {
                desiredSize.width = Mathf.Max(desiredSize.width, childDesiredSize.width);
                desiredSize.height += childDesiredSize.height;
            }
        }

        return desiredSize;
    }

    /// <summary>
    /// Arranges the override.
    /// </summary>
    /// <returns>The override.</returns>
    /// <param name="arrangeSize">Arrange size.</param>
    protected override Size ArrangeOverride(Size arrangeSize)
    {
        /* Arrange using the teampate orientation */
        bool isHorizontal = this.orientation == OrientationType.Horizontal;
        Rect finalRect = new Rect(0.0f, 0.0f, arrangeSize.width, arrangeSize.height);
        // Holds the previous child's length along the axis; each iteration first advances the rect
        // by it and then replaces it with the current child's length.
        float offset = 0.0f;
        for (int i = 0; i < this.children.Count; i++)
        {
            UIElement child = this.children[i];
            if (child == null) { continue; }

            if (isHorizontal)
            {
                finalRect.x += offset;
                // Length along the axis is the desired width clamped to the definition-adjusted
                // min and max. The cross size is the larger of the panel and child heights,
                // clamped to the definition-adjusted min and max.
                offset = Mathf.Clamp(child.DesiredSize.width, UIUtility.AdjustForDefinition(child.MinWidth), UIUtility.AdjustForDefinition(child.MaxWidth));
                finalRect.width = offset;
                finalRect.height = Mathf.Clamp(Mathf.Max(arrangeSize.height, child.DesiredSize.height), UIUtility.AdjustForDefinition(child.MinHeight), UIUtility.AdjustForDefinition(child.MaxHeight));
            }
            else
            {
                finalRect.y += offset;
                offset = Mathf.Clamp(child.DesiredSize.height, UIUtility.AdjustForDefinition(child.MinHeight), UIUtility.AdjustForDefinition(child.MaxHeight));
                finalRect.height = offset;
                finalRect.width = Mathf.Clamp(Mathf.Max(arrangeSize.width, child.DesiredSize.width), UIUtility.AdjustForDefinition(child.MinWidth), UIUtility.AdjustForDefinition(child.MaxWidth));
            }

            child.Arrange(finalRect);
        }

        // The panel reports the size it was given, whatever the children add up to.
        return arrangeSize;
    }
    
    /// <summary>
    /// Render the specified availableSize and sets the RenderSize value.
    /// </summary>
    protected override void RenderOverride()
    {
        base.RenderOverride();

        // Pagination is reapplied on every render, so the pages follow viewport changes. The
        // limits are set after the base render, so the pass that just ran used the previous
        // values.
        if (this.paginate)
        {
            UIScrollViewer parentScrollViewer = this.parent as UIScrollViewer;
            if (parentScrollViewer)
            {
                for (int i = 0; i < this.children.Count; i++)
                {
                    UIElement child = this.children[i];

                    if (child == null) { continue; }

                    // Inactive or collapsed children are squeezed to zero so they take up no page.
                    if ((!child.gameObject.activeSelf) || (child.Visibility == UIElement.VisibilityType.Collapsed))
                    {
                        child.MinWidth = 0.0f;
                        child.MinHeight = 0.0f;
                        child.MaxWidth = 0.0f;
                        child.MaxHeight = 0.0f;
                    }
                    else
                    {
                        child.MinWidth = parentScrollViewer.ViewportSize.width / UIManager.DefinitionScalar;
                        child.MinHeight = parentScrollViewer.ViewportSize.height / UIManager.DefinitionScalar;
                        child.MaxWidth = parentScrollViewer.ViewportSize.width / UIManager.DefinitionScalar;
                        child.MaxHeight = parentScrollViewer.ViewportSize.height / UIManager.DefinitionScalar;
                    }
                }
            }
        }
    }
    #endregion
}
