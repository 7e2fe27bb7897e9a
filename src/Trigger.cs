using UnityEngine;

/// <summary>
/// Base class for script property triggers.  Derived classes must also add the RequireComponent(typeof(TriggerLinks)) attribute.
/// </summary>
[RequireComponent(typeof(TriggerLinks))]
public class Trigger : MonoBehaviour
{
	// ---------------------------------------------------- Data ------------------------------------------------
	protected TriggerLinks triggerLinksComponent;

	// ---------------------------------------------------- Methods ---------------------------------------------
	protected virtual void Awake()
	{
		triggerLinksComponent = GetComponent<TriggerLinks>();
	}
	protected virtual void Start()
	{
	}

	protected virtual void OnDrawGizmos()
	{
		Gizmos.DrawIcon(this.transform.position + (Vector3.up * 0.25f), "CoreGizmos/Trigger/" + GetType().ToString() + ".png");
	}
}
