/*
 * An entity view that loads the skeleton data asset stored under key "skel" in the entity data. It
 * then resets the animation so the new asset takes effect.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;

public class SkeletonHandle : MonoBehaviour, IEntityView
{
	public SkeletonAnimation Skeleton;

	void Reset()
	{
		// Runs when the component is reset in the editor, filling Skeleton from the same object.
		Skeleton = GetComponent<SkeletonAnimation>();
	}

	public void Init(EntityBase _base, EntityData _data)
	{
		Skeleton.skeletonDataAsset = _data.GetValue("skel", (SkeletonDataAsset)null);
		Skeleton.Reset();
	}
}
