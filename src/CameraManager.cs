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

	/// <summary>Seconds that SetCamera takes to blend when not immediate.</summary>
	private const float blendTime = 0.5f;
	/// <summary>Degrees that one shot kicks the camera up, by Weapon.</summary>
	private static readonly float[] recoilKick = { 0.5f };
	/// <summary>Degrees per second that the kick recovers.</summary>
	private const float recoilRecovery = 10.0f;

	private CameraMode mode = CameraMode.AtCoverPoint;
	private bool hasPose;
	private Vector3 position;
	private Quaternion rotation = Quaternion.identity;
	private float fov;

	// A move from the pose at its start to a target pose (along a spline when one is given).
	private float moveTime;
	private float moveTimer = -1.0f;
	private Vector3 fromPosition;
	private Quaternion fromRotation;
	private float fromFov;
	private Vector3 toPosition;
	private Quaternion toRotation;
	private float toFov;
	private Curve moveSpline;

	// Turning towards a point: the weight rises to zoomBlend over zoomTime, holds, then falls.
	private Vector3 zoomTarget;
	private float zoomBlend;
	private float zoomTime;
	private float zoomHoldLeft;
	private float zoomWeight;

	private float recoilAngle;
	private CamShake shake = new CamShake();
	private CamVertexBlast vertexBlast = new CamVertexBlast();

	public static CameraMode GetCameraMode()
	{
		return Instance.mode;
	}

	public static void SetCamera(Vector3 position, Quaternion rotation, float fov, bool immediate)
	{
		Instance.StartMove(position, rotation, fov, immediate ? 0.0f : blendTime, null);
	}

	public static void UpdateCameraWithProxy(ZALVATIA.CameraProxy proxy)
	{
		Camera proxyCamera = proxy.GetComponent<Camera>();
		Instance.StartMove(proxy.transform.position, proxy.transform.rotation, proxyCamera != null ? proxyCamera.fieldOfView : Instance.GetCameraFOV(), 0.0f, null);
	}

	/// <summary>
	/// Starts from the Maya camera (with the initial field of view) when there is one, and eases
	/// to the end camera over easeOutTime.
	/// </summary>
	public static void StartTrackPlayer(TrackPlayerInfo info)
	{
		CameraManager manager = Instance;
		if (info.mayaCamera != null)
		{
			manager.StartMove(info.mayaCamera.transform.position, info.mayaCamera.transform.rotation, info.initialVFOV, 0.0f, null);
		}
		manager.StartMove(info.endCamera.transform.position, info.endCamera.transform.rotation, info.endCamera.fieldOfView, info.easeOutTime, null);
	}

	public static void StartMoveToCoverPoint(MoveToCoverPointInfo info, bool forceInitialPosition)
	{
		Camera end = info.endCamera;
		Instance.StartMove(end.transform.position, end.transform.rotation, end.fieldOfView, forceInitialPosition ? 0.0f : info.runningTime, null);
	}

	public static void StartSplineToCoverPoint(SplineToCoverPointInfo info)
	{
		Camera end = info.endCamera;
		Instance.StartMove(end.transform.position, end.transform.rotation, end.fieldOfView, info.runningTime, info.spline);
	}

	public static void ZoomTrackEnemy(CharController enemy, float zoomTime, float holdTime, float heightOffset)
	{
		ZoomTrackPoint(enemy.transform.position + Vector3.up * heightOffset, zoomTime, 1.0f, holdTime);
	}

	public static void ZoomTrackPoint(Vector3 point, float zoomTime, float blend, float holdTime)
	{
		CameraManager manager = Instance;
		manager.zoomTarget = point;
		manager.zoomTime = zoomTime;
		manager.zoomBlend = blend;
		manager.zoomHoldLeft = holdTime;
	}

	public static void ZoomTrackPointUpdateTarget(Vector3 point, float blend)
	{
		Instance.zoomTarget = point;
		Instance.zoomBlend = blend;
	}

	/// <summary>
	/// The hold left from now; the zoom then turns back.
	/// </summary>
	public static void ZoomTrackPointSetHoldTime(float holdTime)
	{
		Instance.zoomHoldLeft = holdTime;
	}

	public static void SetShake(float duration, float magnitude)
	{
		Instance.shake.ActivateShake(duration, magnitude);
	}

	public static void SetVertexBlast(Transform origin)
	{
		Instance.vertexBlast.ActivateVertexBlast(origin);
	}

	public static void TakeHit(HitInfo hitInfo)
	{
		if (!hitInfo.ignoreHit)
		{
			Instance.shake.ActivateShake();
		}
	}

	public static void Recoil(Weapon weapon)
	{
		Instance.recoilAngle += recoilKick[(int)weapon];
	}

	public float GetCameraFOV()
	{
		TakePoseFromCamera();
		return fov;
	}

	public Vector3 GetCameraPosition()
	{
		TakePoseFromCamera();
		return position;
	}

	public Quaternion GetCameraRot()
	{
		TakePoseFromCamera();
		return rotation;
	}

	// Until something sets the pose, it is where the main camera is.
	private void TakePoseFromCamera()
	{
		Camera cam = Camera.main;
		if (!hasPose && cam != null)
		{
			position = cam.transform.position;
			rotation = cam.transform.rotation;
			fov = cam.fieldOfView;
			hasPose = true;
		}
	}

	private void StartMove(Vector3 targetPosition, Quaternion targetRotation, float targetFov, float time, Curve spline)
	{
		TakePoseFromCamera();
		fromPosition = position;
		fromRotation = rotation;
		fromFov = fov;
		toPosition = targetPosition;
		toRotation = targetRotation;
		toFov = targetFov;
		moveSpline = spline;
		moveTime = time;
		moveTimer = 0.0f;
		mode = CameraMode.MoveToCoverPoint;
		hasPose = true;
		AdvanceMove(0.0f);
	}

	private void AdvanceMove(float dt)
	{
		if (moveTimer < 0.0f)
		{
			return;
		}
		moveTimer += dt;
		float t = moveTime > 0.0f ? Mathf.Clamp01(moveTimer / moveTime) : 1.0f;
		float eased = t * t * (3.0f - 2.0f * t);
		if (moveSpline != null && moveSpline.NumSegments > 2)
		{
			int segment;
			position = moveSpline.Position(eased, out segment);
		}
		else
		{
			position = Vector3.Lerp(fromPosition, toPosition, eased);
		}
		rotation = Quaternion.Slerp(fromRotation, toRotation, eased);
		fov = Mathf.Lerp(fromFov, toFov, eased);
		if (t >= 1.0f)
		{
			moveTimer = -1.0f;
			mode = CameraMode.AtCoverPoint;
		}
	}

	private void AdvanceZoom(float dt)
	{
		float step = zoomTime > 0.0f ? zoomBlend * dt / zoomTime : zoomBlend;
		if (zoomHoldLeft > 0.0f)
		{
			if (zoomWeight < zoomBlend)
			{
				zoomWeight = Mathf.Min(zoomBlend, zoomWeight + step);
			}
			else
			{
				zoomHoldLeft -= dt;
			}
		}
		else if (zoomWeight > 0.0f)
		{
			zoomWeight = Mathf.Max(0.0f, zoomWeight - step);
		}
	}

	/// <summary>
	/// Advances the moves, zoom, recoil, shake and vertex blast, and puts the main camera at the
	/// result.
	/// </summary>
	void LateUpdate()
	{
		Camera cam = Camera.main;
		if (cam == null)
		{
			return;
		}
		TakePoseFromCamera();
		float dt = Time.deltaTime;
		AdvanceMove(dt);
		AdvanceZoom(dt);
		recoilAngle = Mathf.MoveTowards(recoilAngle, 0.0f, recoilRecovery * dt);
		vertexBlast.UpdateVertexBlast();

		Vector3 finalPosition = position;
		Quaternion finalRotation = rotation;
		if (zoomWeight > 0.0f && zoomTarget != position)
		{
			finalRotation = Quaternion.Slerp(rotation, Quaternion.LookRotation(zoomTarget - position), zoomWeight);
		}
		finalRotation = finalRotation * Quaternion.Euler(-recoilAngle, 0.0f, 0.0f);
		if (shake.UpdateShake())
		{
			finalPosition += finalRotation * new Vector3(shake.shakeOffset.x, shake.shakeOffset.y, 0.0f);
			finalRotation = finalRotation * Quaternion.Euler(0.0f, 0.0f, shake.shakeOffset.z);
		}
		cam.transform.position = finalPosition;
		cam.transform.rotation = finalRotation;
		cam.fieldOfView = fov;
	}
}
