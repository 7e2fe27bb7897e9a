/*
 * Turns physics trigger callbacks into link events. Enter, stay and exit each raise a plain event
 * first and then a variant carrying the other collider, both through the inherited
 * triggerLinksComponent.
 */
using UnityEngine;

[TriggerEvent("OnShapeStay")]
[TriggerEvent("OnShapeStay(Collider)", typeof(Collider))]
[TriggerEvent("OnShapeEnter")]
[TriggerEvent("OnShapeExit(Collider)", typeof(Collider))]
[TriggerEvent("OnShapeExit")]
[TriggerEvent("OnShapeEnter(Collider)", typeof(Collider))]
public class TriggerShape : Trigger
{
	/// OnTriggerEnter
	///
	protected virtual void OnTriggerEnter( Collider other )
	{
		triggerLinksComponent.TriggerEvent ("OnShapeEnter");
		triggerLinksComponent.TriggerEvent ("OnShapeEnter(Collider)", other);
	}

	protected virtual void OnTriggerStay( Collider other )
	{
		// Stay is reported on every physics step while the overlap lasts, so both events are
		// raised repeatedly.
		triggerLinksComponent.TriggerEvent ("OnShapeStay");
		triggerLinksComponent.TriggerEvent ("OnShapeStay(Collider)", other);
	}

	/// OnTriggerExit
	///
	protected virtual void OnTriggerExit( Collider other )
	{
		triggerLinksComponent.TriggerEvent ("OnShapeExit");
		triggerLinksComponent.TriggerEvent ("OnShapeExit(Collider)", other);
	}
}
