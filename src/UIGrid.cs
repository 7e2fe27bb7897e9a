/*
 * Panel that lays its children out in rows and columns; each child picks its cell with Row and
 * Column.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIPanel
{
	[SerializeField]
	protected List<UIGridColumn> columnDefinitions = new List<UIGridColumn>();
	[SerializeField]
	protected List<UIGridRow> rowDefinitions = new List<UIGridRow>();

	public List<UIGridColumn> ColumnDefinitions
	{
		get
		{
			return columnDefinitions;
		}
		set
		{
			if (columnDefinitions != value)
			{
				columnDefinitions = value;
				NotifyPropertyChanged("ColumnDefinitions");
			}
		}
	}

	public List<UIGridRow> RowDefinitions
	{
		get
		{
			return rowDefinitions;
		}
		set
		{
			if (rowDefinitions != value)
			{
				rowDefinitions = value;
				NotifyPropertyChanged("RowDefinitions");
			}
		}
	}
}
