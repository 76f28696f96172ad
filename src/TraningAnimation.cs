using System;
using UnityEngine;

/// <summary>
/// One training animation of UITraningAnim: the step and the animator that shows it.
/// </summary>
[Serializable]
public class TraningAnimation
{
    public TraningAnimationEnum State;
    public Animator Animation;
}
