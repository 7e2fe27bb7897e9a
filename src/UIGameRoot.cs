/*
 * In Start, caches this object's UIRoot and the first Camera on it or its children, then
 * deactivates the object; both getters return null until Start runs.
 */
using UnityEngine;

public class UIGameRoot : MonoSingleton<UIGameRoot>
{
	private UIRoot uiRoot;
	
	private Camera uiCamera;
	
	public UIRoot UIRoot()
	{
		return uiRoot;
	}
	
	public Camera UICamera()
	{
		return uiCamera;
	}
	
	void Start()
	{
		uiRoot = GetComponent<UIRoot>();
		uiCamera = GetComponentInChildren<Camera>();
		
		UIGameRoot ugr = MonoSingleton<UIGameRoot>.Instance;
		
		gameObject.SetActive(false);
	}
}
