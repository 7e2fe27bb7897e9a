using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A spline through a list of control points, evaluated per segment or over its whole length.
/// </summary>
public class Curve
{
	private List<Vector3> controlPoints = new List<Vector3>();

	public int NumControlPoints
	{
		get { return controlPoints.Count; }
		set
		{
			while (controlPoints.Count < value)
			{
				controlPoints.Add(Vector3.zero);
			}
			if (controlPoints.Count > value)
			{
				controlPoints.RemoveRange(value, controlPoints.Count - value);
			}
		}
	}

	public int NumSegments
	{
		get { return Mathf.Max(controlPoints.Count - 1, 0); }
	}

	public Vector3 ControlPoint(int index)
	{
		return controlPoints[index];
	}

	public void SetControlPoint(int index, Vector3 position)
	{
		controlPoints[index] = position;
	}

	public void SetControlPoints(Vector3[] points)
	{
		controlPoints.Clear();
		controlPoints.AddRange(points);
	}

	// Catmull-Rom segment from control point 'segment' to the next; points beyond the ends repeat the end points.
	public Vector3 Position(float t, int segment)
	{
		Vector3 p0 = ClampedControlPoint(segment - 1);
		Vector3 p1 = ClampedControlPoint(segment);
		Vector3 p2 = ClampedControlPoint(segment + 1);
		Vector3 p3 = ClampedControlPoint(segment + 2);
		float t2 = t * t;
		float t3 = t2 * t;
		return 0.5f * (2.0f * p1 + (p2 - p0) * t + (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * t2 + (3.0f * p1 - p0 - 3.0f * p2 + p3) * t3);
	}

	// u runs from 0 to 1 over the inner segments, from the second control point to the last but one: the first and
	// last control points are the spline's end handles.
	public Vector3 Position(float u, out int segment)
	{
		int numInner = Mathf.Max(NumSegments - 2, 1);
		float scaled = Mathf.Clamp01(u) * numInner;
		segment = Mathf.Min((int)scaled, numInner - 1) + 1;
		return Position(scaled - (segment - 1), segment);
	}

	private Vector3 ClampedControlPoint(int index)
	{
		return controlPoints[Mathf.Clamp(index, 0, controlPoints.Count - 1)];
	}
}
