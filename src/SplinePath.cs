/*
 * Holds local-space control points for a curve and rebuilds a Curve from their world positions on
 * Start and on every gizmo draw. This keeps the curve in step with points edited in the scene. The
 * gizmo pass samples the curve as a polyline and marks each control point with a translucent
 * sphere. Changes records a single edit to a path.
 */
using ZALVATIA;
using System.Collections.Generic;
using UnityEngine;

public sealed class SplinePath : MonoBehaviour {

    public List<Vector3> points = new List<Vector3>();
    public Color colour = Color.white;
    public bool showLabels = true;
    public SplineVisibility splineVisibility = SplineVisibility.Visible;

    // -------------------------------------------------------------------------------------------

    private Curve spline = new Curve();

    /// <summary>
    /// Returns the one Curve this component owns. Refresh passes new points to it rather than
    /// replacing it, so callers see later refreshes.
    /// </summary>
    public Curve GetSpline() {
        return spline;
    }

    // -------------------------------------------------------------------------------------------

    //View API to Render Spline

    /// <summary>
    /// Builds a list of each control point in world space.
    /// </summary>
    public Vector3[] BuildWorldPoints() {
        Transform trans = transform;

        Vector3[] worldPoints = new Vector3[points.Count];
        for (int i = 0; i < worldPoints.Length; ++i) {
            // TransformPoint applies this transform's position, rotation and scale, so moving the
            // object moves the whole curve.
            worldPoints[i] = trans.TransformPoint(points[i]);
        }

        return worldPoints;
    }

    public void Refresh() {
        // With no points, the curve keeps whatever control points it last received.
        if (points.Count == 0) {
            return;
        }

        // Refresh spline structure in case control points were moved outside of the inspector
        Vector3[] worldPoints = BuildWorldPoints();
        spline.SetControlPoints(worldPoints);
    }



    // -------------------------------------------------------------------------------------------

    private void Start() {
        Refresh();
    }

    private void OnDrawGizmos() {
        if (points.Count == 0) {
            return;
        }

        Refresh();
        RenderSpline();
        RenderControlPoints();
    }

    private void RenderSpline() {
        if (splineVisibility == SplineVisibility.Hidden) {
            return;
        }

        int numSegments = spline.NumSegments;
        if (numSegments == 0) {
            return;
        }

        // Segment indices run from -1 through NumSegments inclusive, and each is sampled at t
        // steps of 0.02, about 50 samples per index.
        int start = -1;
        int end = numSegments;
        float stepSize = 0.02f;
        Gizmos.color = colour;
        // Seeding lineStart with the first sample makes the first line zero length. Each later
        // line joins the previous sample to the new one.
        Vector3 lineStart = spline.Position(0.0f, start);
        for (int i = start; i <= end; ++i) {
            for (float t = 0.0f; t < 1.0f; t += stepSize) {
                Vector3 lineEnd = spline.Position(t, i);

                Gizmos.DrawLine(lineStart, lineEnd);

                lineStart = lineEnd;
            }
        }
    }

    public bool ControlPointVisible {
        // These are fixed values and the setters discard writes, so the sphere pass always draws
        // with radius 0.5.
        get { return true; }
        set { }
    }

    public float ControlPointRadius {
        get { return 0.5f; }
        set { }
    }


    private void RenderControlPoints() {
        if (!ControlPointVisible) {
            return;
        }

        Color sphereColour = colour;
        // Half alpha draws the spheres translucent over the curve.
        sphereColour.a = 0.5f;
        Gizmos.color = sphereColour;
        float radius = ControlPointRadius;

        for (int i = 0; i < spline.NumControlPoints; ++i) {
            Gizmos.DrawSphere(spline.ControlPoint(i), radius);
        }
    }

    // -------------------------------------------------------------------------------------------

    // store changes to a path
    public class Changes {
        public enum ChangeType {
            None = 0,
            ControlPointMoved,
            ControlPointAdded,
            ControlPointDeleted,
        }

        /// <summary>
        /// Records which path changed, how it changed, and the index of the affected control point.
        /// </summary>
        public Changes(SplinePath i_path, ChangeType i_type, int i_index) {
            path = i_path;
            type = i_type;
            index = i_index;
        }

        public SplinePath path;
        public ChangeType type;
        public int index;
    }

    // -------------------------------------------------------------------------------------------

    public enum SplineVisibility {
        Hidden,
        Visible,
    }

}
