/*
 * Moves a set of target transforms along with a child proxy while a named timeline range plays.
 * ApplyCameraShake starts the range and records each target's current position as its baseline.
 * While the range runs, the controller's range callback places every target at its baseline plus
 * the proxy's local offset. That offset is scaled per target and globally, then turned into the
 * target's rotation. UpdateRange runs every frame and drops the targets once the controller
 * reports no active range.
 */
using UnityEngine;
using System.Collections.Generic;
using ZALVATIA;

public sealed class CameraShake : MonoBehaviour
{
    TimelineController timelineController;
    Transform shakeProxyTransform;
    TimelineRangeEntry activeTimelineRange;

    
    /// <summary>
    /// activeTargetTransforms, initialPositions and activeTargetScales are parallel lists read by
    /// the same index, so the scales list must be at least as long as the transforms list.
    /// </summary>
    List<Transform> activeTargetTransforms =  new List<Transform>();
    List<Vector3> initialPositions =  new List<Vector3>();
    List<Vector3> activeTargetScales = new List<Vector3>();
    public Vector3 globalScale = Vector3.one;
    void Start()
    {
        // The controller must sit on this same GameObject, because ApplyCameraShake calls it
        // directly and the proxy child is looked up only when it is found.
        timelineController = GetComponent<TimelineController>();
        if (timelineController != null)
        {
            timelineController.RangeCallback = RangeCallback;
            shakeProxyTransform = transform.Find("ProxyGameObject");
        }
        else
        {
        }
    }


    
    void Update()
    {
        UpdateRange();
    }
    
    public void ApplyCameraShake(List<Transform> targetTransforms, List<Vector3> targetScales, string rangeName)
    {
        if (timelineController.PlayRange(rangeName, false))
        {
            activeTimelineRange = timelineController.ActiveRange;
            // Restores the previous targets before the baselines are cleared, since
            // ReleaseTransforms reads initialPositions by index.
            ReleaseTransforms();
            initialPositions.Clear();
            activeTargetTransforms.Clear();
            activeTargetScales.Clear();
            activeTargetTransforms.AddRange(targetTransforms);
            activeTargetScales.AddRange(targetScales);
            foreach (var targetTransform in targetTransforms)
            {
                initialPositions.Add(targetTransform.position);
            }
        }
    }
    
    public void ReleaseTransforms()
    {
        for (int i = 0; i < activeTargetTransforms.Count; ++i)
        {
            activeTargetTransforms[i].position = initialPositions[i];
        }
        activeTargetTransforms.Clear();
        activeTargetScales.Clear();
    }
    
    void RangeCallback(TimelineRangeCallbackData cbData)
    {
        if (activeTargetTransforms.Count != 0)
        {
            for (int i = 0; i < activeTargetTransforms.Count; ++i)
            {
                // Example: proxy local (1,2,0) with target scale (0.5,0.5,1) and globalScale one
                // gives (0.5,1,0); with identity rotation and baseline (10,0,0) the target lands
                // at (10.5,1,0).
                Vector3 newPos = shakeProxyTransform.localPosition;
                newPos.Scale(activeTargetScales[i]);
                newPos.Scale(globalScale);
                newPos = activeTargetTransforms[i].rotation * newPos;
                
                activeTargetTransforms[i].position = initialPositions[i] + newPos;
            }
        }
    }
    void UpdateRange()
    {
        if (activeTimelineRange != null && timelineController.ActiveRange == null)
        {
            activeTimelineRange = null;
            // Targets are forgotten here without being restored, so they stay where the last
            // callback put them; ReleaseTransforms is the call that returns them to their
            // baselines.
            activeTargetTransforms.Clear();
            
            initialPositions.Clear();
        }
    }
}
