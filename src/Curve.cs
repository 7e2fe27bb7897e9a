using System;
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
		get { throw new NotImplementedException(); }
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

	public Vector3 Position(float t, int segment)
	{
		throw new NotImplementedException();
	}

	public Vector3 Position(float u, out int segment)
	{
		throw new NotImplementedException();
	}
}
