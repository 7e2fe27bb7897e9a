/*
 * Replaces the mesh, materials, bones and extra components of this object's first child
 * SkinnedMeshRenderer with those of the prefab assigned to replacementPart. Update runs in edit
 * mode as well as play mode and calls ReplacePart whenever the field changes. ReplacePart creates
 * a temporary instance, remaps its bones onto the existing skeleton found through a "GameRoot"
 * child, and copies its other components through reflection. It then destroys the instance, and in
 * play mode it also removes this component.
 */
using UnityEngine;
using System;
using System.Reflection;

[ExecuteInEditMode()]
public sealed class CharacterPartSwap : MonoBehaviour
{
	public void
	Update()
	{
		if(previousReplacementPart != replacementPart)
		{
			ReplacePart();
			// Recorded after the swap, so only a change of the field starts another swap; clearing
			// it to null runs ReplacePart, which does nothing then.
			previousReplacementPart = replacementPart;
		}
	}

	public void
	ReplacePart()
	{
		if(replacementPart)
		{
			GameObject insta = Instantiate(replacementPart) as GameObject;

			if(insta)
			{
				SkinnedMeshRenderer newSkin = insta.GetComponentInChildren<SkinnedMeshRenderer>();
				SkinnedMeshRenderer myskin = GetComponentInChildren<SkinnedMeshRenderer>();

				if(myskin && newSkin)
				{
					Transform tRoot = myskin.transform;
					Transform gameroot = null;
					string origMyName = myskin.name;

					// Walks up from the renderer, checking each ancestor for a child named
					// "GameRoot".
					while(tRoot)
					{
						gameroot = tRoot.FindChild("GameRoot");
						if(gameroot)
							break;
						tRoot = tRoot.parent;
					}

					if(gameroot)
					{
						Transform[] newBones = newSkin.bones;
						for(int i = 0; i < newBones.Length; i++)
						{
							// Bones are matched by name; a bone with no match keeps the instance's
							// own transform.
							Transform find = Helper.FindInChildren(gameroot, newBones[i].name);
							if(find)
								newBones[i] = find;
						}
						myskin.bones = newBones;
						myskin.rootBone = Helper.FindInChildren(gameroot, newSkin.rootBone.name);
						myskin.sharedMesh = newSkin.sharedMesh;
						myskin.sharedMaterials = newSkin.sharedMaterials;

						Component[] myComps = myskin.GetComponents<Component>();
						Component[] newComps = newSkin.GetComponents<Component>();

						// Destroys the existing extra components in the reverse of their order on
						// the object.
						Array.Reverse(myComps);

						foreach(var item in myComps)
						{
							if(!(item is Transform) && !(item is SkinnedMeshRenderer) && !(item is CharacterPartSwap))
							{
								// Destroy is deferred and is for play mode; in the editor
								// DestroyImmediate is needed.
								if(Application.isPlaying)
									Destroy(item);
								else
									DestroyImmediate(item);
							}
						}

						foreach(var item in newComps)
						{
							if(!(item is Transform) && !(item is SkinnedMeshRenderer))
							{
								CopyComponent(item, myskin.gameObject);
							}
						}

						// Copying public properties can include the name property, so the original
						// name is put back.
						myskin.name = origMyName;
					}
				}

				if(Application.isPlaying)
					Destroy(insta);
				else
					DestroyImmediate(insta);
			}

			// In play mode the component removes itself, so each instance swaps only once.
			if(Application.isPlaying)
				Destroy(this);
		}
	}

	private void
	CopyComponent(Component from, GameObject to)
	{
		Type type = from.GetType();
		System.Reflection.FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
		System.Reflection.PropertyInfo[] props = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);

		// In edit mode an existing component of the same type is reused; in play mode a new one is
		// always added.
		Component comp = Application.isPlaying ? null : to.GetComponent(type);
		if(!comp)
			comp = to.AddComponent(type);

		// Public instance fields are copied first, then writable public properties;
		// reference-typed values are assigned, so both components refer to the same objects.
		for(int i = 0; i < fields.Length; i++)
			fields[i].SetValue(comp, fields[i].GetValue(from));

		for(int i = 0; i < props.Length; i++)
			if(props[i].CanWrite)
				props[i].SetValue(comp, props[i].GetValue(from, null), null);
	}

	public GameObject
		replacementPart;

	private GameObject
		previousReplacementPart = null;
}
