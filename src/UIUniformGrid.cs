/*
 * Lays out children in equal-size grid cells. Measure first resolves the row and column counts,
 * filling any left at zero from the number of non-collapsed children. It then divides the
 * constraint into cells and sizes the grid from the largest child. Arrange reuses those computed
 * counts, placing children left to right from FirstColumn and wrapping to new rows. Changing Rows,
 * Columns or FirstColumn raises a property change that invalidates measure.
 */
using UnityEngine;
using ZALVATIA;

/// <summary>
/// Uniform grid panel that will automatically size elements according to the specified 'Rows' and 'Columns' using available space.
/// If neither property is specified the panel will act as a uniform square grid of children elements.
/// </summary>
public sealed class UIUniformGrid : UIPanel
{
    [SerializeField] protected int rows = 0;
    [SerializeField] protected int columns = 0;
    [SerializeField] protected int firstColumn = 0;

    /// <summary>
    /// Filled by UpdateComputedValues during measure and read again by ArrangeOverride, so arrange
    /// depends on a prior measure.
    /// </summary>
    int computedRows = 0;
    int computedColumns = 0;

    public int Rows
    {
        get { return rows; }
        set
        {
            if (rows != value)
            {
                rows = value;

                NotifyPropertyChanged("Rows");
            }
        }
    }

    public int Columns
    {
        get { return columns; }
        set
        {
            if (columns != value)
            {
                columns = value;

                NotifyPropertyChanged("Columns");
            }
        }
    }

    public int FirstColumn
    {
        get { return firstColumn; }
        set
        {
            if (firstColumn != value)
            {
                firstColumn = value;

                NotifyPropertyChanged("FirstColumn");
            }
        }
    }


    protected override void Awake()
    {
        base.Awake();

        // The flag bit guards registration: the three subscribers are created only while the bit
        // is clear, and later Awake calls skip this block.
        if ((propertyChangedSubscriberFlags & PropertyChangedSubscriberFlags.UIUniformGrid) == 0)
        {
            new PropertyChangedSubscriber<UIUniformGrid>("Rows").Do((x) => { x.Invalidate(InvalidateFlags.Measure); });
            new PropertyChangedSubscriber<UIUniformGrid>("Columns").Do((x) => { x.Invalidate(InvalidateFlags.Measure); });
            new PropertyChangedSubscriber<UIUniformGrid>("FirstColumn").Do((x) => { x.Invalidate(InvalidateFlags.Measure); });

            propertyChangedSubscriberFlags |= PropertyChangedSubscriberFlags.UIUniformGrid;
        }
    }

    protected override Size MeasureOverride(Size constraint)
    {
        UpdateComputedValues();

        // For example, a 300x200 constraint with 3 columns and 2 rows gives each child a 100x100
        // cell.
        Size cellSize = new Size(constraint.width / computedColumns, constraint.height / computedRows);

        float maxWidth = 0;
        float maxHeight = 0;

        for (int i = 0, c = children.Count; i < c; i++)
        {
            var child = children[i];

            child.Measure(cellSize);

            Size childSize = child.DesiredSize;

            if (maxWidth < childSize.width)
            {
                maxWidth = childSize.width;
            }

            if (maxHeight < childSize.height)
            {
                maxHeight = childSize.height;
            }
        }

        // Every cell is given the largest child's size, so one wide child widens the whole grid.
        return new Size(maxWidth * computedColumns, maxHeight * computedRows);
    }

    protected override Size ArrangeOverride(Size arrangeSize)
    {
        Rect cellRect = new Rect(0, 0, arrangeSize.width / computedColumns, arrangeSize.height / computedRows);

        float cellWidth = cellRect.width;
        // Wraps when x comes within one unit of the right edge, so a float sum slightly below the
        // width still starts a new row.
        float limitX = arrangeSize.width - 1;

        cellRect.x += cellRect.width * FirstColumn;

        foreach (var child in children)
        {
            child.Arrange(cellRect);

            // Collapsed children are still arranged in the current cell but take no cell, so the
            // next child reuses it.
            if (child.Visibility != VisibilityType.Collapsed)
            {
                cellRect.x += cellWidth;

                if (cellRect.x >= limitX)
                {
                    cellRect.y += cellRect.height;
                    cellRect.x = 0;
                }
            }
        }

        return arrangeSize;
    }

    void UpdateComputedValues()
    {
        computedRows = rows;
        computedColumns = columns;

        // Going through the property raises a change notification. With zero columns, any nonzero
        // FirstColumn is reset to 0.
        if (FirstColumn >= computedColumns)
        {
            FirstColumn = 0;
        }

        if (computedRows == 0 || computedColumns == 0)
        {
            int childCount = 0;

            for (int i = 0, c = children.Count; i < c; i++)
            {
                var child = children[i];

                if (child.Visibility != VisibilityType.Collapsed)
                {
                    childCount++;
                }
            }

            // If we have no children, ensure we have might as well have 1 cell of space.
            if (childCount == 0) { childCount = 1; }

            if (computedRows == 0)
            {
                if (computedColumns > 0)
                {
                    // Ceiling division that counts the skipped leading cells, e.g. 7 children,
                    // FirstColumn 1 and 3 columns give (7+1+2)/3 = 3 rows.
                    computedRows = (childCount + FirstColumn + (computedColumns - 1)) / computedColumns;
                }
                else
                {
                    // Auto-size the 'grid'
                    computedRows = (int)Mathf.Sqrt(childCount);

                    // Rounds the square root up, e.g. 5 children give 2, then 3, producing a 3x3
                    // grid.
                    if ((computedRows * computedRows) < childCount) { computedRows++; }
                    computedColumns = computedRows;
                }
            }
            else if (computedColumns == 0)
            {
                // Ceiling division, e.g. 5 children in 2 rows give (5+1)/2 = 3 columns.
                // FirstColumn is not counted here.
                computedColumns = (childCount + (computedRows - 1)) / computedRows;
            }
        }
    }
}
