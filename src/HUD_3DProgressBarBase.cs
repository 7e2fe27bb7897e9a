/*
 * Drives a shader float on a child material toward a normalised target, moving a fixed step each
 * frame, so a bar shader can show progress. The material is the first one on any child renderer
 * that has the named property, and the search is retried every frame until one is found. A
 * negative current value marks the bar as never written, which makes the next update jump straight
 * to the target.
 */
using UnityEngine;

public class HUD_3DProgressBarBase : HUD_ElementBase 
{
    public float progressNormalisedTarget = 0.0f;
    public Material progressBarMaterial = null;
    public float minimumNormalisedValueForNonZero = 0.0f;
    public bool invertValue = false;
    public float clampMin = 0.0f;
    public float clampMax = 1.0f;

    public string materialValuePropertyName = "_Health";

    private float progressNormalisedCurrent = -1.0f;
    public float progressInterpRate = 1.0f;

    public Transform progressTimeline = null;

    public string MaterialValuePropertyName() { return materialValuePropertyName; }

    /// <summary>
    /// Resetting to the -1 sentinel makes the first update snap instead of animate.
    /// </summary>
    protected override void Start()
    {
        progressNormalisedCurrent = -1.0f;
    }

	// Use this for initialization
	void Awake () 
	{
        progressBarMaterial = null;
        GetProgressBarTexture();

        progressNormalisedCurrent = -1.0f;
	}

    /// <summary>
    /// Keeps an existing material; otherwise it takes the first material, across all child
    /// renderers, that exposes the property, and stops there.
    /// </summary>
    public virtual void GetProgressBarTexture()
    {
        if (progressBarMaterial == null)
        {
            Transform tran = gameObject.transform;
            if (tran != null)
            {
                Renderer[] renderers = tran.GetComponentsInChildren<Renderer>();

                foreach (Renderer rend in renderers)
                {
                    foreach (Material currMat in rend.materials)
                    {
                        string healthProperty = MaterialValuePropertyName();
                        if (currMat.HasProperty(healthProperty))
                        {
                            progressBarMaterial = currMat;
                            return;
                        }
                    }
                }
            }
        }
    }

    public void OnDestroy()
    {
    }

    // Update is called once per frame
    public virtual void Update () 
    {
        progressNormalisedTarget = Mathf.Clamp(progressNormalisedTarget, 0.0f, 1.0f);
        if (!progressBarMaterial)
        {
            GetProgressBarTexture();
        }


        UpdateProgressBarMaterial();
	}

    /// <summary>
    /// Moves the current value by progressInterpRate per call, not scaled by frame time, and snaps
    /// once within one step. From 0.2 toward 0.8 at rate 0.25 it shows 0.45, then 0.7, then 0.8.
    /// </summary>
    void UpdateProgressBarMaterial(bool bForceUpdate = false)
    {
        if (progressBarMaterial != null)
        {
            if (progressNormalisedCurrent < 0.0f)
            {
                bForceUpdate = true;
            }

            if (progressNormalisedCurrent != progressNormalisedTarget || bForceUpdate)
            {
                string healthProp = MaterialValuePropertyName();
                
                float progressRate = bForceUpdate ? 1.0f : progressInterpRate;
                float delta = progressNormalisedTarget - progressNormalisedCurrent;
                if (Mathf.Abs(delta) <= progressRate || bForceUpdate)
                {
                    progressNormalisedCurrent = progressNormalisedTarget;
                }
                else
                {
                    progressNormalisedCurrent += (progressRate * Mathf.Sign(delta));
                }

                // Any positive value is raised to the configured minimum so a tiny value stays
                // visible; zero stays zero.
                if (progressNormalisedCurrent > 0.0f)
                {
                    progressNormalisedCurrent = Mathf.Max(progressNormalisedCurrent, minimumNormalisedValueForNonZero);
                }

                // Inversion happens before clamping to clampMin..clampMax, so 0.3 with inversion
                // sends 0.7 if that lies in range.
                float targetFloat = Mathf.Clamp((invertValue) ? 1.0f - progressNormalisedCurrent : progressNormalisedCurrent, clampMin, clampMax);
                progressBarMaterial.SetFloat(healthProp, targetFloat);
            }
        }
    }

    public void SetBarColor(Color col)
    {
        if(progressBarMaterial)
        {
            progressBarMaterial.SetColor("_BarColor" , col);
        }
    }

    public float NormalisedValue { get { return progressNormalisedTarget; } set { this.progressNormalisedTarget = value; } }
    /// <summary>
    /// Sets both target and current so no animation runs, then writes the value at once; the target
    /// is only clamped to 0..1 by the next Update.
    /// </summary>
    public void ForceNormalisedValue(float fNorm)
    {
        progressNormalisedTarget = fNorm;
        progressNormalisedCurrent  = fNorm;
        GetProgressBarTexture( );
        UpdateProgressBarMaterial(true);
    }
}
