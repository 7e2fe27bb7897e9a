/*
 * Moves a vehicle along negative X at its set speed, spins the wheel transforms to match that
 * speed, and bobs the body up and down on a spring. The spring gets a small random push whenever
 * its force nears zero. While the level is exiting, an extra offset speeds the vehicle further
 * along negative X. CameraTrackPoint returns the base position without that offset, so the exit
 * motion does not reach a tracking camera.
 */
using UnityEngine;

public class DriveByVehicleController : MonoBehaviour
{
	public Transform[] wheelsL;
	public Transform[] wheelsR;

	public Transform bodyRoot;
	public Transform coverRoot;

	public Transform coverPoint;

	public float wheelRadius = 0.385f;
	public float velocity = 6.0f;

	Vector3 exitOffset = Vector3.zero;

	float exitVelocity;
	float exitAcceleration;

	Vector3 baseBodyTranslation;
	Quaternion baseBodyRotation;
	Vector3 basePosition;

	// Spring class for driving body position.
	public class Spring
	{
		private const float fixedStep = 1.0f / 60.0f;

		private float runningTime;
		private float currentPos;
		private float initialPos;
		private float springForce;
		private float reboundForce = 12.0f;
		private float dampingForce = 1.2f;

		/// <summary>
		/// Hiding the empty constructor makes callers supply damping and rebound.
		/// </summary>
		private Spring() { }

		public Spring(float _damping, float _rebound)
		{
			dampingForce = _damping;
			reboundForce = _rebound;
		}

		public float CurrentPos
		{
			get { return currentPos; }
		}

		public float SpringForce
		{
			get { return springForce; }
			set { springForce = value; }
		}

		public void Update()
		{
			runningTime += Time.deltaTime;

			// The last step can overshoot and leave runningTime negative; that debt comes out of
			// the next frame's time, so on average the step count matches elapsed time.
			while (runningTime > 0)
			{
				currentPos += springForce;
				// initialPos is never assigned, so it stays 0 and the spring pulls toward zero.
				float a = reboundForce * (currentPos - initialPos);

				springForce -= a * fixedStep;
				// A damping of 1.1 keeps about 91% of the force each step.
				springForce /= dampingForce;

				runningTime -= fixedStep;
			}
		}
	};

	Spring bodyPosSpring = new Spring(1.1f, 11.0f);
	float bumpTime;

	public float Velocity
	{
		get { return velocity; }
	}

	void Start()
	{
		baseBodyTranslation = bodyRoot.localPosition;
		baseBodyRotation = bodyRoot.localRotation;
		basePosition = transform.position;

		if (coverPoint)
		{
			// The cover point rides on the cover root at zero local offset.
			coverPoint.transform.parent = coverRoot;
			coverPoint.transform.localPosition = Vector3.zero;
		}
	}

	float sampleTime;

	// Update is called once per frame
	void Update()
	{
		// At velocity 6 and 60 fps this moves 0.1 units per frame.
		basePosition = basePosition + new Vector3(-velocity, 0.0f, 0.0f) * Time.deltaTime;
		transform.position = basePosition + exitOffset;

		if (MonoSingleton<LevelController>.Instance.LevelExiting())
		{
			// The exit offset uses last frame's speed, and the acceleration itself grows by 8 per
			// second.
			exitOffset = exitOffset + new Vector3(-exitVelocity, 0.0f, 0.0f) * Time.deltaTime;
			exitAcceleration += 8.0f * Time.deltaTime;
			exitVelocity += exitAcceleration * Time.deltaTime;
		}

		UpdateWheels();
		UpdateBody();
	}

	public Vector3 CameraTrackPoint()
	{
		return basePosition;
	}

	void UpdateWheels()
	{
		// Assuming wheel pivot is directly at the centre.
		float circumference = ZALVATIA.Math.TWOPI * wheelRadius;		
		// Speed over circumference gives turns per second: 6 / (2π·0.385) ≈ 2.48, which is about
		// 893 degrees per second, scaled by frame time.
		float spinDelta = ZALVATIA.Math.RadToDeg(velocity / circumference * ZALVATIA.Math.TWOPI) * Time.deltaTime;

		Vector3 wLRotation = new Vector3(spinDelta, 0.0f, 0.0f);
		Vector3 wRRotation = new Vector3(-spinDelta, 0.0f, 0.0f);

		foreach (Transform t in wheelsL)
		{
			t.Rotate(wLRotation);
		}

		foreach (Transform t in wheelsR)
		{
			t.Rotate(wRRotation);
		}
	}

	void UpdateBody()
	{
		bodyPosSpring.Update();

		// A spring near rest gets a random push scaled by 0.005, so the body keeps moving.
		if (Mathf.Abs(bodyPosSpring.SpringForce) < 0.00001f)
		{
			bodyPosSpring.SpringForce += (1.0f - ZALVATIA.Rand.RandomFastFloat(2.0f)) * 0.005f;
		}

		// Only Y changes; X and Z stay at the rest pose.
		bodyRoot.localPosition = new Vector3(baseBodyTranslation.x, baseBodyTranslation.y + bodyPosSpring.CurrentPos, baseBodyTranslation.z);
	}
}
