/*
 * Root of a UI hierarchy: its camera, layer, modal flag and the control that holds the input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : UIDecorator
{
	[SerializeField]
	protected bool modal;
	[SerializeField]
	protected int layer;
	[SerializeField]
	protected Camera cameraUI;

	public bool Modal
	{
		get
		{
			return modal;
		}
		set
		{
			if (modal != value)
			{
				modal = value;
				NotifyPropertyChanged("Modal");
			}
		}
	}

	public int Layer
	{
		get
		{
			return layer;
		}
		set
		{
			if (layer != value)
			{
				layer = value;
				NotifyPropertyChanged("Layer");
			}
		}
	}

	public Camera CameraUI
	{
		get
		{
			return cameraUI;
		}
		set
		{
			if (cameraUI != value)
			{
				cameraUI = value;
				NotifyPropertyChanged("CameraUI");
			}
		}
	}

	/// <summary>
	/// The control that currently holds the input (for example a UIDragControl during a drag), or
	/// null.
	/// </summary>
	public UIControl InputControl { get; protected set; }

	public static bool IsModalActive()
	{
		throw new NotImplementedException();
	}

	public static List<UIRoot> GetActiveModalRoots()
	{
		throw new NotImplementedException();
	}

	public void Activate()
	{
		throw new NotImplementedException();
	}

	public void Activate(bool activate)
	{
		throw new NotImplementedException();
	}

	public void Deactivate()
	{
		throw new NotImplementedException();
	}

	public void Deactivate(bool deactivate)
	{
		throw new NotImplementedException();
	}

	public void Deactivate(bool deactivate, bool immediate)
	{
		throw new NotImplementedException();
	}
}
