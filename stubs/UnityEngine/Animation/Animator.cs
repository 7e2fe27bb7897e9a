// Part of the stand-in for the Unity engine: Animator. There are no controller assets here, so there
// are no transitions: Play and CrossFade set the current state of a layer at once, a state lasts
// 1 second, and its normalizedTime advances with the scaled time times speed (brought up to date
// from Time.time whenever the state is read). Parameters are stored and read back. IK and look-at
// settings are sinks.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1
	}

	public enum AvatarIKGoal
	{
		LeftFoot = 0,
		RightFoot = 1,
		LeftHand = 2,
		RightHand = 3
	}

	public enum AvatarTarget
	{
		Root = 0,
		Body = 1,
		LeftFoot = 2,
		RightFoot = 3,
		LeftHand = 4,
		RightHand = 5
	}

	public struct MatchTargetWeightMask
	{
		public Vector3 positionXYZWeight { get; set; }
		public float rotationWeight { get; set; }

		public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
		{
			this.positionXYZWeight = positionXYZWeight;
			this.rotationWeight = rotationWeight;
		}
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public struct AnimatorStateInfo
	{
		/// <summary>Animator.StringToHash of the state name as it was played.</summary>
		public int nameHash { get; internal set; }
		/// <summary>Hash of the full "Layer.State" path when the state was played by such a name.</summary>
		public int fullPathHash { get; internal set; }
		/// <summary>Hash of the state name without its layer prefix.</summary>
		public int shortNameHash { get; internal set; }
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }

		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == nameHash || hash == fullPathHash || hash == shortNameHash;
		}
	}

	public class Animator : Behaviour
	{
		private const float StateLength = 1f;

		private readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();
		private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
		private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		private float lastTime;
		private float playSpeed = 1f;
		private int highestLayer;

		private bool matching;
		private Vector3 matchPosition;
		private Quaternion matchRotation;
		private MatchTargetWeightMask matchMask;
		private float matchEnd;

		public bool applyRootMotion;
		public AnimatorCullingMode cullingMode;
		public RuntimeAnimatorController runtimeAnimatorController;

		public Animator()
		{
			lastTime = Time.time;
		}

		/// <summary>CRC-32 (IEEE) of the UTF-8 bytes of the name.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; ++k)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
				}
			}
			return (int)~crc;
		}

		public float speed
		{
			get { return playSpeed; }
			set
			{
				Advance();
				playSpeed = value;
			}
		}

		public int layerCount
		{
			get { return highestLayer + 1; }
		}

		/// <summary>Brings every layer's normalizedTime up to Time.time and completes a due target match.</summary>
		private void Advance()
		{
			float now = Time.time;
			float dt = now - lastTime;
			lastTime = now;
			if (dt <= 0f || !enabled || !gameObject.activeInHierarchy)
			{
				return;
			}
			foreach (int layer in new List<int>(states.Keys))
			{
				AnimatorStateInfo info = states[layer];
				info.normalizedTime += dt * playSpeed / StateLength;
				states[layer] = info;
			}
			if (matching && GetState(0).normalizedTime >= matchEnd)
			{
				InterruptMatchTarget(true);
			}
		}

		private AnimatorStateInfo GetState(int layer)
		{
			AnimatorStateInfo info;
			if (!states.TryGetValue(layer, out info))
			{
				info.length = StateLength;
				states[layer] = info;
				highestLayer = Math.Max(highestLayer, layer);
			}
			return info;
		}

		private void SetState(int nameHash, int fullPathHash, int shortNameHash, int layer, float normalizedTime)
		{
			Advance();
			if (layer < 0)
			{
				layer = 0;
			}
			AnimatorStateInfo info = GetState(layer);
			if (nameHash != -1 && nameHash != info.nameHash)
			{
				info.nameHash = nameHash;
				info.fullPathHash = fullPathHash;
				info.shortNameHash = shortNameHash;
				info.normalizedTime = 0f;
			}
			if (!float.IsNegativeInfinity(normalizedTime))
			{
				info.normalizedTime = normalizedTime;
			}
			states[layer] = info;
		}

		private void SetState(string stateName, int layer, float normalizedTime)
		{
			int hash = StringToHash(stateName);
			int dot = stateName.LastIndexOf('.');
			int shortHash = dot >= 0 ? StringToHash(stateName.Substring(dot + 1)) : hash;
			SetState(hash, hash, shortHash, layer, normalizedTime);
		}

		/// <summary>Makes the state current at once (-1 keeps the current state); normalizedTime defaults to 0 for a new state.</summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			SetState(stateNameHash, stateNameHash, stateNameHash, layer, normalizedTime);
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			SetState(stateName, layer, normalizedTime);
		}

		/// <summary>There are no transitions: the same as Play.</summary>
		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(stateNameHash, layer, normalizedTime);
		}

		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(stateName, layer, normalizedTime);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance();
			return GetState(layerIndex);
		}

		/// <summary>Empty: there are no transitions.</summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public float GetLayerWeight(int layerIndex)
		{
			float weight;
			return layerWeights.TryGetValue(layerIndex, out weight) ? weight : (layerIndex == 0 ? 1f : 0f);
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			layerWeights[layerIndex] = weight;
			highestLayer = Math.Max(highestLayer, layerIndex);
		}

		public void SetBool(int id, bool value)
		{
			bools[id] = value;
		}

		public void SetBool(string name, bool value)
		{
			SetBool(StringToHash(name), value);
		}

		public bool GetBool(int id)
		{
			bool value;
			return bools.TryGetValue(id, out value) && value;
		}

		public bool GetBool(string name)
		{
			return GetBool(StringToHash(name));
		}

		public void SetTrigger(int id)
		{
			bools[id] = true;
		}

		public void SetTrigger(string name)
		{
			SetTrigger(StringToHash(name));
		}

		public void ResetTrigger(int id)
		{
			bools[id] = false;
		}

		public void ResetTrigger(string name)
		{
			ResetTrigger(StringToHash(name));
		}

		public void SetFloat(int id, float value)
		{
			floats[id] = value;
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(StringToHash(name), value);
		}

		public float GetFloat(int id)
		{
			float value;
			return floats.TryGetValue(id, out value) ? value : 0f;
		}

		public float GetFloat(string name)
		{
			return GetFloat(StringToHash(name));
		}

		public void SetInteger(int id, int value)
		{
			ints[id] = value;
		}

		public void SetInteger(string name, int value)
		{
			SetInteger(StringToHash(name), value);
		}

		public int GetInteger(int id)
		{
			int value;
			return ints.TryGetValue(id, out value) ? value : 0;
		}

		public int GetInteger(string name)
		{
			return GetInteger(StringToHash(name));
		}

		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
		{
		}

		public void SetIKPositionWeight(AvatarIKGoal goal, float value)
		{
		}

		public void SetLookAtPosition(Vector3 lookAtPosition)
		{
		}

		public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f)
		{
		}

		public bool isMatchingTarget
		{
			get
			{
				Advance();
				return matching;
			}
		}

		/// <summary>
		/// Moves the root to the target when the base layer's state reaches targetNormalizedTime
		/// (there is no root motion to blend in between). The body part is always the root here.
		/// </summary>
		public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime = 1f)
		{
			Advance();
			matching = true;
			this.matchPosition = matchPosition;
			this.matchRotation = matchRotation;
			matchMask = weightMask;
			matchEnd = targetNormalizedTime;
		}

		/// <summary>Stops matching; with completeMatch the root is put at the target first.</summary>
		public void InterruptMatchTarget(bool completeMatch = true)
		{
			if (matching && completeMatch)
			{
				Vector3 p = transform.position;
				Vector3 w = matchMask.positionXYZWeight;
				transform.position = new Vector3(p.x + (matchPosition.x - p.x) * w.x, p.y + (matchPosition.y - p.y) * w.y, p.z + (matchPosition.z - p.z) * w.z);
				transform.rotation = Quaternion.Slerp(transform.rotation, matchRotation, matchMask.rotationWeight);
			}
			matching = false;
		}
	}
}
