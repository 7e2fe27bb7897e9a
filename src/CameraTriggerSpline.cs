/*
 * Camera trigger that moves the camera to a cover point along a spline instead of the base class's
 * direct transition. Start rebuilds the spline's control points from the waypoint list, splicing
 * in the start and end cameras' positions. Every gizmo pass in the editor does the same rebuild.
 * MoveToCoverPoint then hands the whole SplineToCoverPointInfo to CameraManager. The end-camera
 * accessors are redirected to the spline settings, so callers of the base API see the spline's end
 * camera.
 */
using UnityEngine;
using ZALVATIA;
using System.Collections.Generic;

[System.Serializable]
public class SplineToCoverPointInfo
{
    public Camera startCamera; //used to setup the spline from a camera we have in the level
    public Camera endCamera; //make sure this is initialized
    public float runningTime; //how long to transition
    public Curve spline = new Curve();
};

public class CameraTriggerSpline : CameraTrigger
{
    /// <summary>
    /// Inspector toggle: set it during play, and the next Update fires MoveToCoverPoint once and
    /// clears it.
    /// </summary>
    public bool debugTriggerIt;

    public SplineToCoverPointInfo splineToCoverPointInfo;

    // Use this for initialization
    void Start()
    {
        SetSplineControlPoints();
    }

    #region waypoint editor 

    public List<Vector3> points =  new List<Vector3>();

    #endregion

    // Update is called once per frame
    override public void Update()
    {
        if (debugTriggerIt)
        {
            debugTriggerIt = false;
            MoveToCoverPoint();
        }
    }

    override public Camera GetEndCamera()
    {
        return splineToCoverPointInfo.endCamera;
    }

    override public void SetEndCamera(Camera cam)
    {
        splineToCoverPointInfo.endCamera = cam;
    }

    
    [TriggerFunction]
    override public void MoveToCoverPoint(bool bForceInitialPosition = false)
    {
        // The Unity object truth test fails for a missing or destroyed camera, and the trigger
        // then does nothing; bForceInitialPosition is not used by this override.
        if (!splineToCoverPointInfo.endCamera)
        {
            return;
        }
        CameraManager.StartSplineToCoverPoint(splineToCoverPointInfo);
    }

    //sets up the spline
    private void SetSplineControlPoints()
    {
        int numPoints = points.Count;
        // One slot per waypoint plus one for each camera present; three waypoints with both
        // cameras give five.
        int totalControlPoints = numPoints;

        if (splineToCoverPointInfo.startCamera)
        {
            totalControlPoints++;
        }
        if (splineToCoverPointInfo.endCamera)
        {
            totalControlPoints++;
        }

        // The spline is left untouched only when there are neither waypoints nor cameras. With
        // cameras but an empty list, the count is set below but the loop writes no positions.
        if (totalControlPoints == 0)
        {
            return;
        }
        splineToCoverPointInfo.spline.NumControlPoints = totalControlPoints;

        totalControlPoints = 0;
        Vector3 pos = new Vector3();
        // The resulting order is first waypoint, start camera, middle waypoints, end camera, last
        // waypoint, so five slots hold p0, start, p1, end, p2. A single waypoint gives p0, start,
        // end.
        for (int i = 0; i < numPoints; ++i)
        {
            if (i == 0)
            {
                pos = points[i];
                splineToCoverPointInfo.spline.SetControlPoint(totalControlPoints, pos);
                totalControlPoints++;

                if (splineToCoverPointInfo.startCamera)
                {
                    pos = splineToCoverPointInfo.startCamera.transform.position;
                    splineToCoverPointInfo.spline.SetControlPoint(totalControlPoints, pos);
                    totalControlPoints++;
                }
                if (numPoints == 1 && splineToCoverPointInfo.endCamera)
                {
                    pos = splineToCoverPointInfo.endCamera.transform.position;
                    splineToCoverPointInfo.spline.SetControlPoint(totalControlPoints, pos);
                    totalControlPoints++;
                }
            }
            else if (i == numPoints - 1)
            {
                if (splineToCoverPointInfo.endCamera)
                {
                    pos = splineToCoverPointInfo.endCamera.transform.position;
                    splineToCoverPointInfo.spline.SetControlPoint(totalControlPoints, pos);
                    totalControlPoints++;
                }
                pos = points[i];
                splineToCoverPointInfo.spline.SetControlPoint(totalControlPoints, pos);
                totalControlPoints++;

            }
            else
            {
                pos = points[i];
                splineToCoverPointInfo.spline.SetControlPoint(totalControlPoints, pos);
                totalControlPoints++;
            }
        }
    }


    #region editor

    void OnDrawGizmos()
    {
        // Rebuilding here lets waypoint and camera edits show in the scene view without entering
        // play mode.
        SetSplineControlPoints();

        RenderSpline(splineToCoverPointInfo.spline);
        RenderControlPoints(gameObject.transform.localPosition, points);
    }

    void RenderSpline(Curve iSpline)
    {
        Gizmos.color = Color.blue;
        int prewarp;
        // Draws ten line segments per waypoint across the parameter range 0 to 1; four waypoints
        // give a step of 0.025 and 40 segments.
        float step = 1.0f / (10 * points.Count);

        for (float u = 0; u < 1.0f; u += step)
        {
            Vector3 p0 = iSpline.Position((float)u, out prewarp);

            Vector3 p1 = iSpline.Position((float)(u + step), out prewarp);
            Gizmos.DrawLine(p0, p1);
        }
    }

    void RenderControlPoints(Vector3 org, List<Vector3> pointlist)
    {
        Gizmos.color = Color.red;
        foreach (Vector3 pos in pointlist)
        {
            // Spheres sit at the raw list values, the same values given to the spline, so
            // waypoints are treated as world positions.
            Gizmos.DrawSphere(pos, 0.5f);
        }
    }

    #endregion

}
