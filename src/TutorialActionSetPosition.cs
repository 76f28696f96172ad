/*
 * Moves every current entity target to a configured position, with a separate random jitter for
 * each target, then completes at once.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

public class TutorialActionSetPosition : TutorialAction {

    public const string Name = "Entities/SetPosition";
    
    [Tooltip("Если истина - позиция будет выставлена относительно первой сущности в целях")]
    public bool FirstEntityAsRoot;
    [VectorPositioner]
    public Vector3 Position;
    [Tooltip("Дополнительное случайное смещение относительно итоговой точки")]
    public Vector3 RandomOffset = Vector3.zero;

    protected override void Begin() {
        Vector3 root; int offset;
        // The first target becomes the anchor only when there are at least two targets, and the
        // anchor is not moved itself. With one target, Position is used as an absolute world
        // point.
        if (FirstEntityAsRoot && Owner.Targets.Count > 1) { root = Owner.Targets[0].ViewObjectWorldPosition; offset = 1; }
        else { root = Vector3.zero; offset = 0; }
        // Example: anchor (10,0,0) and Position (2,0,1) place each remaining target at (12,0,1)
        // plus its own offset from RandomXYZ.
        for (int i = offset; i < Owner.Targets.Count; i++) Owner.Targets[i].ViewObjectWorldPosition = root + Position + Extensions.RandomXYZ(RandomOffset, -0.5f, 0.5f);
        Complete();
    }
}
