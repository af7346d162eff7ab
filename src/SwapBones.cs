/*
 * Rebinds this object's SkinnedMeshRenderer to the skeleton of the Animator above it. The root
 * bone and every bone are replaced by the same-named transform under that Animator's hips, looked
 * up through bipCache, at Start or from the context menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwapBones : MonoBehaviour {

	public Dictionary<string,Transform> bipCache = new Dictionary<string,Transform>();

	[ContextMenu("Swap Bones")]
	void Start () {

		SkinnedMeshRenderer smr = this.GetComponent<SkinnedMeshRenderer>();

		Animator anim = this.GetComponentInParent<Animator>();
		Transform bipHipsRef =anim.GetBoneTransform(HumanBodyBones.Hips);

		print(bipHipsRef.parent.name + "//" + bipHipsRef.name);
		FillBipCache(bipHipsRef);

		if(smr.rootBone != null && bipCache.ContainsKey(smr.rootBone.name)){
			smr.rootBone =  bipCache[smr.rootBone.name];
		}

		// A bone with no same-named match is left null in the new array rather than kept.
		Transform[] newBonesRef = new Transform[smr.bones.Length];

		for(int i = 0; i<smr.bones.Length;i++)
		{
			if (smr.bones [i] == null || !bipCache.ContainsKey (smr.bones [i].name)) {
				continue;
			}

			newBonesRef[i] = bipCache[smr.bones[i].name];
		}
		smr.bones = newBonesRef;
	}

	void FillBipCache(Transform transfromBase){
		// Emptied first, so the remap can run again from the context menu.
		bipCache.Clear();
		Transform[] transforms = transfromBase.GetComponentsInChildren<Transform>();
		foreach(Transform tr in transforms)
		{
			// Dictionary.Add throws if two transforms under the hips share a name.
			bipCache.Add(tr.gameObject.name, tr);
		}
	}
}
