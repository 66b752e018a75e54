using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dresses an actor in a piece of armour: copies the armour's skinned meshes onto the actor's skeleton
/// (bones matched by name) as a new child of the actor, so the armour follows the actor's animation.
/// </summary>
public class SwitchEquipment
{
	private GameObject armourInstance;
	private Transform actorRoot;
	private ItemSystem.ItemType slot;

	public SwitchEquipment(GameObject armourInstance, Transform actorRoot, ItemSystem.ItemType slot)
	{
		this.armourInstance = armourInstance;
		this.actorRoot = actorRoot;
		this.slot = slot;
	}

	/// <summary>Builds the dressed copy at once (the armour instance is destroyed right after) and hands it to onAttached.</summary>
	public void AddEquipment(Action<ItemSystem.ItemType, GameObject> onAttached)
	{
		var bones = new Dictionary<string, Transform>();
		foreach (Transform bone in actorRoot.GetComponentsInChildren<Transform>(true))
		{
			if (!bones.ContainsKey(bone.name))
				bones.Add(bone.name, bone);
		}

		var equipment = new GameObject(armourInstance.name);
		equipment.layer = actorRoot.gameObject.layer;
		equipment.transform.SetParent(actorRoot, false);

		foreach (SkinnedMeshRenderer source in armourInstance.GetComponentsInChildren<SkinnedMeshRenderer>(true))
		{
			var part = new GameObject(source.name);
			part.layer = equipment.layer;
			part.transform.SetParent(equipment.transform, false);

			SkinnedMeshRenderer target = part.AddComponent<SkinnedMeshRenderer>();
			target.sharedMesh = source.sharedMesh;
			target.sharedMaterials = source.sharedMaterials;
			target.rootBone = source.rootBone != null ? Bone(bones, source.rootBone) : null;
			var targetBones = new Transform[source.bones.Length];
			for (int i = 0; i < targetBones.Length; i++)
				targetBones[i] = Bone(bones, source.bones[i]);
			target.bones = targetBones;
		}

		onAttached(slot, equipment);
	}

	private Transform Bone(Dictionary<string, Transform> bones, Transform sourceBone)
	{
		Transform bone;
		if (!bones.TryGetValue(sourceBone.name, out bone))
			Debug.LogWarningFormat("SwitchEquipment: no bone {0} on {1}", sourceBone.name, actorRoot.name);
		return bone;
	}
}
