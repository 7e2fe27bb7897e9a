// Part of the stand-in for the Unity engine: Rigidbody. It keeps its settings and velocities;
// Physics.Simulate moves non-kinematic bodies by their velocity, gravity and the forces added
// (no collisions, no turning).
using System;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezePosition = 14,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum CollisionDetectionMode
	{
		Discrete = 0,
		Continuous = 1,
		ContinuousDynamic = 2
	}

	public class Rigidbody : Component
	{
		// Acceleration (in units per second squared) gathered from AddForce until the next simulation step.
		internal Vector3 m_PendingAcceleration;
		internal Vector3 m_PendingTorque;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public bool detectCollisions { get; set; } = true;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public Vector3 centerOfMass { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public Vector3 worldCenterOfMass
		{
			get { return transform.position + transform.rotation * centerOfMass; }
		}

		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}

		public void MoveRotation(Quaternion rot)
		{
			transform.rotation = rot;
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force:
					m_PendingAcceleration += force / mass;
					break;
				case ForceMode.Acceleration:
					m_PendingAcceleration += force;
					break;
				case ForceMode.Impulse:
					velocity += force / mass;
					break;
				case ForceMode.VelocityChange:
					velocity += force;
					break;
			}
		}

		/// <summary>Only the pushing part is applied; the turning part is not simulated.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
		}

		/// <summary>Kept, but turning is not simulated.</summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			m_PendingTorque += torque;
		}

		/// <summary>Kept, but turning is not simulated.</summary>
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			m_PendingTorque += transform.rotation * torque;
		}

		// One simulation step of length dt.
		internal void Step(float dt)
		{
			Vector3 acceleration = m_PendingAcceleration;
			m_PendingAcceleration = Vector3.zero;
			m_PendingTorque = Vector3.zero;
			if (isKinematic)
			{
				return;
			}
			if (useGravity)
			{
				acceleration += Physics.gravity;
			}
			Vector3 v = (velocity + acceleration * dt) * Math.Max(0f, 1f - drag * dt);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0)
			{
				v.x = 0f;
			}
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0)
			{
				v.y = 0f;
			}
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0)
			{
				v.z = 0f;
			}
			velocity = v;
			transform.position = transform.position + v * dt;
		}
	}
}
