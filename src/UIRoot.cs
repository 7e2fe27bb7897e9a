/*
 * Root of a UI hierarchy: its camera, layer, modal flag and the control that holds the input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

	private class TouchState
	{
		public UIRoot root;
		public UIControl control;
		public UIScrollViewer scrollViewer;
		public Vector2 position;
		public float dragDistance;
	}

	/// <summary>
	/// The roots that Activate has made active, in order of activation.
	/// </summary>
	private static List<UIRoot> activeRoots = new List<UIRoot>();

	/// <summary>
	/// The touches held on a control or scroll viewer, by finger.
	/// </summary>
	private static Dictionary<int, TouchState> touchStates = new Dictionary<int, TouchState>();

	private bool deactivatePending;

	public static bool IsModalActive()
	{
		return GetActiveModalRoots().Count > 0;
	}

	public static List<UIRoot> GetActiveModalRoots()
	{
		return GetActiveRoots().FindAll(x => x.modal);
	}

	/// <summary>
	/// The active roots that are enabled in an active hierarchy, topmost (highest ZIndex) first.
	/// </summary>
	private static List<UIRoot> GetActiveRoots()
	{
		activeRoots.RemoveAll(x => x == null);
		return activeRoots.FindAll(x => x.enabled && x.gameObject.activeInHierarchy).OrderByDescending(x => x.zIndex).ToList();
	}

	public void Activate()
	{
		Activate(false);
	}

	/// <summary>
	/// Makes the root active (it takes touches, and counts as modal when Modal), and with
	/// activateGameObject sets its GameObject active too.
	/// </summary>
	public void Activate(bool activateGameObject)
	{
		deactivatePending = false;
		if (!activeRoots.Contains(this))
		{
			activeRoots.Add(this);
		}
		if (activateGameObject)
		{
			gameObject.SetActive(true);
		}
		InvalidateRecursive(InvalidateFlags.All, true);
	}

	public void Deactivate()
	{
		Deactivate(false);
	}

	public void Deactivate(bool deactivateGameObject)
	{
		Deactivate(deactivateGameObject, true);
	}

	/// <summary>
	/// The root stops being active and lets go of its touches; with deactivateGameObject its
	/// GameObject is set inactive, now when immediate, else at the end of this frame's updates.
	/// </summary>
	public void Deactivate(bool deactivateGameObject, bool immediate)
	{
		activeRoots.Remove(this);
		foreach (int finger in touchStates.Where(x => x.Value.root == this).Select(x => x.Key).ToList())
		{
			if (touchStates[finger].scrollViewer != null)
			{
				touchStates[finger].scrollViewer.SetFocus(false);
			}
			touchStates.Remove(finger);
		}
		InputControl = null;

		if (deactivateGameObject)
		{
			if (immediate)
			{
				gameObject.SetActive(false);
			}
			else
			{
				deactivatePending = true;
			}
		}
	}

	/// <summary>
	/// Lays the tree out in the camera's (else the screen's) pixel size, and the first active
	/// root of the frame hands the touches of the Input queue to the controls of all roots.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (parent == null)
		{
			UpdateLayout(LayoutSize());
		}

		List<UIRoot> roots = GetActiveRoots();
		if (roots.Count > 0 && roots[0] == this)
		{
			ProcessTouches(roots);
		}
	}

	protected void LateUpdate()
	{
		if (deactivatePending)
		{
			deactivatePending = false;
			gameObject.SetActive(false);
		}
	}

	protected override void OnDestroy()
	{
		activeRoots.Remove(this);
		base.OnDestroy();
	}

	protected override Size LayoutSize()
	{
		Rect pixels = cameraUI != null ? cameraUI.pixelRect : new Rect(0f, 0f, Screen.width, Screen.height);
		return new Size(pixels.width, pixels.height);
	}

	/// <summary>
	/// A touch that begins presses the topmost visible, enabled control under it (roots from the
	/// top, down to the first modal one) and fires its click event; leaving the control fires its
	/// leave event, and ending over it fires its release event. A touch that begins in a scroll
	/// viewer gives it the focus and drags it; a drag of more than ten definition units lets go
	/// of the control. Nothing is processed while UIManager.ProcessControlEvents is off.
	/// </summary>
	private static void ProcessTouches(List<UIRoot> roots)
	{
		if (!UIManager.ProcessControlEvents)
		{
			return;
		}

		List<Touch> touches = new List<Touch>(Input.touches);
		if (touches.Count == 0 && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
		{
			Touch mouse = new Touch();
			mouse.fingerId = -1;
			mouse.position = Input.mousePosition;
			mouse.phase = Input.GetMouseButtonDown(0) ? TouchPhase.Began : (Input.GetMouseButtonUp(0) ? TouchPhase.Ended : TouchPhase.Moved);
			touches.Add(mouse);
		}

		foreach (Touch touch in touches)
		{
			TouchState state;
			if (touchStates.TryGetValue(touch.fingerId, out state) && state.root == null)
			{
				touchStates.Remove(touch.fingerId);
				state = null;
			}

			if (touch.phase == TouchPhase.Began)
			{
				if (state == null)
				{
					Press(touch, roots);
				}
				continue;
			}
			if (state == null)
			{
				continue;
			}

			Vector3 world;
			Vector3 previousWorld;
			bool onPlane = state.root.ScreenToWorld(touch.position, out world) & state.root.ScreenToWorld(state.position, out previousWorld);
			state.position = touch.position;
			if (onPlane && state.scrollViewer != null)
			{
				Vector3 delta = state.scrollViewer.transform.InverseTransformPoint(world) - state.scrollViewer.transform.InverseTransformPoint(previousWorld);
				state.scrollViewer.Drag(new Vector2(delta.x, -delta.y));
				state.dragDistance += delta.magnitude;
			}

			if (state.control != null && (!onPlane || !IsOver(state.control, world) || state.dragDistance > UIUtility.AdjustForDefinition(10f)))
			{
				state.control.OnTouch(UIControl.StateType.Normal, false);
				state.control = null;
				state.root.InputControl = null;
			}

			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				touchStates.Remove(touch.fingerId);
				state.root.InputControl = null;
				if (state.scrollViewer != null)
				{
					state.scrollViewer.SetFocus(false);
				}
				if (state.control != null)
				{
					state.control.OnTouch(UIControl.StateType.Normal, touch.phase == TouchPhase.Ended);
				}
			}
		}
	}

	private static void Press(Touch touch, List<UIRoot> roots)
	{
		foreach (UIRoot root in roots)
		{
			Vector3 world;
			UIControl control = null;
			UIScrollViewer scrollViewer = null;
			if (root.ScreenToWorld(touch.position, out world))
			{
				HitTest(root, world, ref control, ref scrollViewer);
			}

			if (control != null || scrollViewer != null)
			{
				TouchState state = new TouchState();
				state.root = root;
				state.control = control;
				state.scrollViewer = scrollViewer;
				state.position = touch.position;
				touchStates[touch.fingerId] = state;
				if (scrollViewer != null)
				{
					scrollViewer.SetFocus(true);
				}
				if (control != null)
				{
					root.InputControl = control;
					control.OnTouch(UIControl.StateType.Pressed, false);
				}
				return;
			}

			if (root.modal)
			{
				return;
			}
		}
	}

	/// <summary>
	/// Walks the tree in drawing order, so the last visible, enabled control (and scroll viewer)
	/// under the point is the topmost. Nothing outside a scroll viewer's rectangle is hit inside it.
	/// </summary>
	private static void HitTest(UIElement element, Vector3 world, ref UIControl control, ref UIScrollViewer scrollViewer)
	{
		if (!element.enabled || !element.gameObject.activeInHierarchy || element.Visibility != VisibilityType.Visible)
		{
			return;
		}

		bool over = IsOver(element, world);
		UIControl elementControl = element as UIControl;
		if (over && elementControl != null && !elementControl.Disabled)
		{
			control = elementControl;
		}
		if (element is UIScrollViewer)
		{
			if (!over)
			{
				return;
			}
			scrollViewer = (UIScrollViewer)element;
		}

		foreach (UIElement child in element.GetChildElements())
		{
			HitTest(child, world, ref control, ref scrollViewer);
		}
	}

	private static bool IsOver(UIElement element, Vector3 world)
	{
		Vector3 local = element.transform.InverseTransformPoint(world);
		return element.LocalRect().Contains(new Vector2(local.x, local.y));
	}

	/// <summary>
	/// Where the ray of the camera (the root's, else the main one) through the screen point meets
	/// the plane of the root.
	/// </summary>
	private bool ScreenToWorld(Vector2 screenPosition, out Vector3 world)
	{
		world = Vector3.zero;
		Camera camera = cameraUI != null ? cameraUI : Camera.main;
		if (camera == null)
		{
			return false;
		}

		Ray ray = camera.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, 0f));
		Vector3 normal = transform.forward;
		float along = Vector3.Dot(ray.direction, normal);
		if (Mathf.Abs(along) < 1e-6f)
		{
			return false;
		}
		world = ray.origin + ray.direction * (Vector3.Dot(transform.position - ray.origin, normal) / along);
		return true;
	}
}
