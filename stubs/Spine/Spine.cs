// Stand-in for the Spine runtime (spine-unity, older API, global namespace): skeletons record the animations they are
// told to play and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject { }

public class SkeletonAnimation : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;
    public readonly List<string> Played = new List<string>();
    public int ResetCount;
    string animationName;

    public string AnimationName { get => animationName; set { animationName = value; Played.Add(value); } }

    // Rebuilds the skeleton from skeletonDataAsset: only counted here.
    public void Reset() => ResetCount++;
}

public class SkeletonUtilityBone : MonoBehaviour
{
    public string boneName;
}
