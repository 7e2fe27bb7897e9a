/*
 * Makes every renderer under this object share one material copy and sets its _TintColor each
 * frame from curves sampled at the TimeModifier's local time. Start makes the copy from the first
 * renderer, hands it to all renderers, and applies the first tint. Update repeats the tint, and
 * OnDestroy destroys the copy.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SharedMaterialAnimator : MonoBehaviour 
{
	public AnimationCurve red;
	public AnimationCurve green;
	public AnimationCurve blue;
	public AnimationCurve alpha;

	
	private Material tempMaterial;
	private float initialvalue;

	private Color initialTintColor = Color.white;
	private float threadTime;
	private TimeModifier timeMod;

	void Start()
	{
		timeMod = GetComponent<TimeModifier>();

		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>( true );

		// Needs at least one renderer in the hierarchy, inactive ones included; .material returns
		// a per-object copy, and that copy is what OnDestroy destroys.
		tempMaterial = renderers[0].GetComponent<Renderer>().material;

		initialTintColor =tempMaterial.GetColor("_TintColor");

		foreach(var r in renderers)
		{
			r.GetComponent<Renderer>().sharedMaterial = tempMaterial;
		}

		Renderer rend = gameObject.GetComponent<Renderer>();
		if(rend != null)
		{
			rend.sharedMaterial = tempMaterial;
		}

		tintColor();
	}
	

	void Update()
	{
		tintColor();
	}

	void OnDestroy()
	{
		Destroy( tempMaterial );
	}

	void tintColor()
	{
		// timeMod comes from GetComponent in Start, so a TimeModifier must sit on this same
		// object.
		threadTime = timeMod.LocalTime;

		Color tintColor = initialTintColor;

		tintColor.r = red.Evaluate( threadTime );
		tintColor.g = green.Evaluate( threadTime );
		tintColor.b = blue.Evaluate( threadTime );
		tintColor.a = alpha.Evaluate( threadTime );

		// The full tint colour from all four curves is written to the material.
		if(tempMaterial != null)
        {
		    tempMaterial.SetColor("_TintColor", tintColor);
        }
	}
}
