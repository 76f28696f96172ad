/*
 * Plays a multi-stage scale tween on a bare GameObject by stepping Runtime time, then checks its
 * scale midway and at the end.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The working replacements of plug-ins, through the game classes that use them.
public class PluginTests : GameTest
{
    [Fact]
    public void ScaleTweenMovesThroughItsStagesAndEndsOnTheLast()
    {
        var go = new GameObject("Tweened");
        var tween = TweenScaleMulti.Begin(go, 1f, new Vector3(2, 2, 1), new Vector3(1, 1, 1), new Vector3(1.5f, 0.5f, 1), new Vector3(1, 1, 1));
        Runtime.Run(0.5f, 0.05f);
        Assert.True(go.transform.localScale.x > 2.5f);
        Runtime.Run(0.7f, 0.05f);
        // After 1.2 s in total, past the one-second duration, the scale must sit exactly on
        // (2,2,1) and the tween must have disabled itself.
        Assert.Equal(new Vector3(2, 2, 1), go.transform.localScale);
        Assert.False(tween.enabled);
    }
}
