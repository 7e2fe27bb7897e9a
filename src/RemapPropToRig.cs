/*
 * Rebinds this object's skinned mesh to the bones of the target rig, matching bones by name so the
 * prop deforms with that rig. Start runs it once, and it can be called again later.
 */
using UnityEngine;
using System.Collections.Generic;


public class RemapPropToRig : MonoBehaviour 
{
	public GameObject targetRigMesh;

	void Start () 
	{
		
		DoRemap();
	
	}
	
	public void DoRemap() 
	{
	
		if (targetRigMesh)
		{
			var targetRigRenderer = targetRigMesh.GetComponent<SkinnedMeshRenderer>();
			if (!targetRigRenderer)
				return;
			
			var boneMapper = new Dictionary<string,Transform>();
				
			foreach (Transform b in targetRigRenderer.bones)
			{
				// Duplicate bone names keep the last one listed.
				boneMapper[b.gameObject.name] = b;
			}
			
			var sourceRenderer = this.gameObject.GetComponent<SkinnedMeshRenderer>();
			if (!sourceRenderer)
				return;
			
			sourceRenderer.updateWhenOffscreen = true;
			// Bones are collected apart and assigned only at the end, so one unmatched name leaves
			// the original bindings untouched.
			var newBones = new Transform[sourceRenderer.bones.Length];
			for(var k = 0; k < sourceRenderer.bones.Length; ++k) 
			{
				Transform tempBone;
				var aBone = sourceRenderer.bones[k].gameObject;
				if (!boneMapper.TryGetValue(aBone.name, out tempBone))
				{
					// If you don't find a bone, take this as a signal to fail.
					return;
				}
				newBones[k] = tempBone;
			}
			
			sourceRenderer.bones = newBones;
		
		}
	}
}
