/*
 * Finds DynamicTarget objects by name and splits them into entity targets, when an EntityView is
 * attached, and UI targets otherwise. It can also point a floating arrow at the first match.
 * Enable and disable events on DynamicTarget re-run the search. With WaitToAppear, the step only
 * completes once a match exists. With AutoUpdate, listening continues after the step ends, until
 * the root controller stops.
 */
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;

public class TutorialActionSetTargetDynamic : TutorialAction {

    public const string Name = "Targets/SetTargetDynamic";

    public StringHashed TargetName = "testTarget";
    public bool WaitToAppear = true;
    public bool ApplyArrow;
    [ConditionVisible("ApplyArrow", "true")]
    public Vector3 Side = Vector3.zero;
    [ConditionVisible("ApplyArrow", "true")]
    public float ArrowRotation;
    public bool AutoUpdate;

    /// <summary>
    /// Holds the result of the last search. The disable handler reads it to decide whether a
    /// re-search is needed.
    /// </summary>
    private List<DynamicTarget> found;

    protected override void Begin() {
        // Dropping a pending TrueEnd first keeps a repeated Begin from stacking it.
        Root.OnStopEvent -= TrueEnd;
        Owner.Targets.Clear();
        Owner.UITargets.Clear();
        GameCamera.UpdateRestrictions();
        DynamicTarget.OnEnabled += CheckTargets;
        DynamicTarget.OnDisabled += ReCheckTargets;
        // An empty name, or WaitToAppear turned off, completes at once even when nothing is found.
        if (TargetName.Value == string.Empty || CheckTargets() || !WaitToAppear) Complete();
    }

    protected override void End() {
        // TrueEnd then takes over unsubscribing and hiding the arrow when the root stops.
        if (AutoUpdate) Root.OnStopEvent += TrueEnd;
        else {
            DynamicTarget.OnEnabled -= CheckTargets;
            DynamicTarget.OnDisabled -= ReCheckTargets;
        }
    }

    private void TrueEnd(ITutorialStageController _tutorialStageController) {
        _tutorialStageController.OnStopEvent -= TrueEnd;
        DynamicTarget.OnEnabled -= CheckTargets;
        DynamicTarget.OnDisabled -= ReCheckTargets;
        FloatingGUI.Hide(_tutorialStageController);
    }

    private void CheckTargets(DynamicTarget _dynamicTarget) { CheckTargets(); }

    /// <summary>
    /// A disabled object only matters if it was among the last matches.
    /// </summary>
    private void ReCheckTargets(DynamicTarget _dynamicTarget) { if (found != null && found.Contains(_dynamicTarget)) CheckTargets(); }

    private bool CheckTargets() {
        found = DynamicTarget.Find(TargetName);
        // Any arrow is hidden before each search, so it is redrawn over the current first match.
        FloatingGUI.Hide(Root);
        if (found != null && found.Count > 0) {
            found = found.ToList();

            if (ApplyArrow) {
                DynamicTarget first = found.First(null);
                FloatingGUI.ArrowShow(Root, first.transform, Side, ArrowRotation);
            }

            Owner.Targets.Clear();
            Owner.UITargets.Clear();
            // An object with an EntityView becomes an entity target; any other object is used as a
            // UI target.
            foreach (DynamicTarget target in found) {
                EntityView ev = target.GetComponent<EntityView>();
                if (ev != null) Owner.Targets.Add(ev.Entity);
                else Owner.UITargets.Add(target.gameObject);
            }
            GameCamera.UpdateRestrictions();
            Complete();
            return true;
        }
        return false;
    }
}
