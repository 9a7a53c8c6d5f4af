/*
 * Builds a hidden physics copy of this bone hierarchy and drives the original bones from it. Start
 * clones the object, leaves joints, rigidbodies and colliders only on the copy, and pairs bones by
 * name. FixedUpdate then moves the copy's root onto this object and writes each paired copy bone's
 * local pose back onto its original bone.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkeletonUtilityKinematicShadow : MonoBehaviour {
	public Transform parent;
	Dictionary<Transform, Transform> shadowTable;
	GameObject shadowRoot;
	public bool hideShadow = true;

	void Start () {
		// The clone is made before anything is stripped, so it still has joints, rigidbodies and
		// colliders.
		shadowRoot = Instantiate(this.gameObject) as GameObject;
		if(hideShadow) shadowRoot.hideFlags = HideFlags.HideInHierarchy;
		if(parent == null){
			shadowRoot.transform.parent = transform.root;
		}else {
			shadowRoot.transform.parent = parent;
		}
		shadowTable = new Dictionary<Transform, Transform>();

		Destroy(shadowRoot.GetComponent<SkeletonUtilityKinematicShadow>());
		shadowRoot.transform.position = this.transform.position;
		shadowRoot.transform.rotation = this.transform.rotation;

		// The distance from the origin to the local unit-x point gives the world scale along x.
		// With a uniform scale of 2 it is 2. Connected anchors are scaled by it because the copy's
		// local scale is reset to one.
		Vector3 temp = this.transform.TransformPoint(Vector3.right);
		float scaleMultiplier = Vector3.Distance(transform.position, temp);
		shadowRoot.transform.localScale = Vector3.one;
		Joint[] jointArray = shadowRoot.GetComponentsInChildren<Joint>();
		foreach(Joint joint in jointArray){
			joint.connectedAnchor *= scaleMultiplier;
		}

		Joint[] baseJointArray = this.GetComponentsInChildren<Joint>();
		foreach(Joint joint in baseJointArray){
			Destroy(joint);
		}
		Rigidbody[] rbArray = this.GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody body in rbArray) Destroy(body);

		Collider[] colliderArray = this.GetComponentsInChildren<Collider>();
		foreach(Collider col in colliderArray) Destroy(col);

		SkeletonUtilityBone[] shadowBoneArray = shadowRoot.GetComponentsInChildren<SkeletonUtilityBone>();
		SkeletonUtilityBone[] boneArray = this.GetComponentsInChildren<SkeletonUtilityBone>();
		foreach(SkeletonUtilityBone bone in boneArray){
			if(bone.gameObject == this.gameObject) continue;
			foreach(SkeletonUtilityBone shadowBone in shadowBoneArray){
				// Only copy bones with a Rigidbody are paired, and the first bone whose name
				// matches wins.
				if(shadowBone.GetComponent<Rigidbody>() == null) continue;
				if(shadowBone.boneName == bone.boneName){
					shadowTable.Add(shadowBone.transform, bone.transform);
					break;
				}
			}
		}
		foreach(SkeletonUtilityBone bone in shadowBoneArray){
			Destroy(bone);
		}
	}

	void FixedUpdate () {
		shadowRoot.GetComponent<Rigidbody>().MovePosition(this.transform.position);
		shadowRoot.GetComponent<Rigidbody>().MoveRotation(this.transform.rotation);
		// Each key is a copy bone and each value is its original bone.
		foreach(KeyValuePair<Transform, Transform> pair in shadowTable){
			pair.Value.localPosition = pair.Key.localPosition;
			pair.Value.localRotation = pair.Key.localRotation;
		}
	}
}
