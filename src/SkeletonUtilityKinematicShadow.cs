using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This component will generated a kinematic shadow clone of a skeleton that you can ragdoll.
/// </summary>
public class SkeletonUtilityKinematicShadow : MonoBehaviour {
	public Transform parent;
	Dictionary<Transform/*Ragdolled*/, Transform/*<Shadow*/> shadowTable;
	GameObject shadowRoot;
	public bool hideShadow = true;

	void Start () {
		// The clone copies every component on this object, this script included, so it starts with
		// the same joints, rigidbodies and colliders.
		shadowRoot = Instantiate(gameObject);

		if (hideShadow)
			shadowRoot.hideFlags = HideFlags.HideInHierarchy;

		if (parent == null)
			shadowRoot.transform.parent = transform.root;
		else
			shadowRoot.transform.parent = parent;


		shadowTable = new Dictionary<Transform, Transform>();
		// Removing the copied script keeps the clone from running this Start and making a shadow
		// of its own.
		Destroy(shadowRoot.GetComponent<SkeletonUtilityKinematicShadow>()); //remove this script


		//align to root before caching.
		shadowRoot.transform.position = transform.position;
		shadowRoot.transform.rotation = transform.rotation;

		// World length of one local unit, so the root's scale is known. With a root scale of 0.5
		// the point lands 0.5 away and every connected anchor is halved.
		Vector3 pointOneUnitAway = transform.TransformPoint(Vector3.right);
		float scaleFactor = Vector3.Distance(transform.position, pointOneUnitAway);

		shadowRoot.transform.localScale = Vector3.one;

		var shadowJoints = shadowRoot.GetComponentsInChildren<Joint>();
		foreach (Joint joint in shadowJoints)
			joint.connectedAnchor *= scaleFactor;

		// From here on only the shadow carries physics; the source loses its joints, rigidbodies
		// and colliders.
		var ourJoints = GetComponentsInChildren<Joint>();
		foreach (Joint joint in ourJoints)
			Destroy(joint);

		var ourRigidbodies = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody r in ourRigidbodies)
			Destroy(r);

		var ourColliders = GetComponentsInChildren<Collider>();
		foreach (Collider c in ourColliders)
			Destroy(c);

		SkeletonUtilityBone[] shadowBones = shadowRoot.GetComponentsInChildren<SkeletonUtilityBone>();
		SkeletonUtilityBone[] skeletonUtilityBones = GetComponentsInChildren<SkeletonUtilityBone>();
		foreach (SkeletonUtilityBone b in skeletonUtilityBones) {
			// The root stays out of the table; FixedUpdate moves the shadow root to follow it
			// instead.
			if (b.gameObject == gameObject) continue; //hah, didn't expect this line of code did you? don't delete it!

			foreach (SkeletonUtilityBone s in shadowBones) {
				// Only shadow bones with a Rigidbody are paired, first name match wins. Two source
				// bones sharing one name would make Add throw.
				if (s.GetComponent<Rigidbody>()) {
					if (s.boneName == b.boneName) {
						shadowTable.Add(s.transform, b.transform);
						break;
					}
				}
			}
		}

		// Pairing is done, so only the shadow's transforms are used from now on.
		foreach (SkeletonUtilityBone b in shadowBones)
			Destroy(b);
	}

	/// <summary>
	/// The way this works is that, currently, the shadow clone is completely kinematic. We access its transform
	/// and set our transform's position to it; then, we match all transforms in the shadow to its respective transform in the source skeleton.
	/// This way, we have all the matrices updated of our bones, which we can then use to attach gameobjects to!
	/// </summary>
	void FixedUpdate () {
		// The shadow root must have a Rigidbody or this throws every physics step.
		shadowRoot.GetComponent<Rigidbody>().MovePosition(transform.position);
		shadowRoot.GetComponent<Rigidbody>().MoveRotation(transform.rotation);

		// Copies local values from the shadow (key) onto the source bone (value).
		foreach (KeyValuePair<Transform, Transform> b in shadowTable) {
			b.Value.localPosition = b.Key.localPosition;
			b.Value.localRotation = b.Key.localRotation;
		}
	}
}
