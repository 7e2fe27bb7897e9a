using System;
using UnityEngine;

/// <summary>
/// The game camera: its modes, the moves and splines between cover points, tracking the
/// player, an enemy or a point, shake, vertex blast, recoil, hits, and following camera
/// proxies.
/// </summary>
public class CameraManager : MonoSingletonAuto<CameraManager>
{
	public enum CameraMode
	{
		AtCoverPoint,
		MoveToCoverPoint,
	}

	/// <summary>The weapon kinds that have their own recoil.</summary>
	public enum Weapon
	{
		SMG,
	}

	public static CameraMode GetCameraMode()
	{
		throw new NotImplementedException();
	}

	public static void SetCamera(Vector3 position, Quaternion rotation, float fov, bool immediate)
	{
		throw new NotImplementedException();
	}

	public static void UpdateCameraWithProxy(ZALVATIA.CameraProxy proxy)
	{
		throw new NotImplementedException();
	}

	public static void StartTrackPlayer(TrackPlayerInfo info)
	{
		throw new NotImplementedException();
	}

	public static void StartMoveToCoverPoint(MoveToCoverPointInfo info, bool forceInitialPosition)
	{
		throw new NotImplementedException();
	}

	public static void StartSplineToCoverPoint(SplineToCoverPointInfo info)
	{
		throw new NotImplementedException();
	}

	public static void ZoomTrackEnemy(CharController enemy, float zoomTime, float holdTime, float heightOffset)
	{
		throw new NotImplementedException();
	}

	public static void ZoomTrackPoint(Vector3 point, float zoomTime, float blend, float holdTime)
	{
		throw new NotImplementedException();
	}

	public static void ZoomTrackPointUpdateTarget(Vector3 point, float blend)
	{
		throw new NotImplementedException();
	}

	public static void ZoomTrackPointSetHoldTime(float holdTime)
	{
		throw new NotImplementedException();
	}

	public static void SetShake(float duration, float magnitude)
	{
		throw new NotImplementedException();
	}

	public static void SetVertexBlast(Transform origin)
	{
		throw new NotImplementedException();
	}

	public static void TakeHit(HitInfo hitInfo)
	{
		throw new NotImplementedException();
	}

	public static void Recoil(Weapon weapon)
	{
		throw new NotImplementedException();
	}

	public float GetCameraFOV()
	{
		throw new NotImplementedException();
	}

	public Vector3 GetCameraPosition()
	{
		throw new NotImplementedException();
	}

	public Quaternion GetCameraRot()
	{
		throw new NotImplementedException();
	}
}
