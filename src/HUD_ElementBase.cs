using UnityEngine;

public class HUD_ElementBase : MonoBehaviour
{
	bool isShowing = false;
	public bool IsShowing
	{
		get { return isShowing; }
		set { isShowing = value; }
	}

	public float delayCount = 0;
	public bool afterDelayShow = true; //after the timer counts down, show or hide
	public bool allowAutoToggleHandling = true; //whether or not the hide all elements function handles this element or skips it

	//register ourself!
	protected virtual void Start()
	{
		HUDManager.AddHUDElement(gameObject, false, -1);
	}

	public virtual void Show (bool bShow = true)
	{
		IsShowing = bShow;
	}

	public virtual void Show (bool bShow, float fDelay)
	{
	}

	public virtual void Hide ()
	{
		Show (false);
	}

	//functions for middle and upper tiers
	public virtual bool Activate (bool bActivate)
	{
		gameObject.SetActive(bActivate);

		return true;
	}

};
