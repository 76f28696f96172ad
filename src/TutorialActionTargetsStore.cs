/*
 * Saves and restores the current entity and UI target lists in five slots. The slots belong either
 * to the root controller or to a global store. Per-root slots are discarded when that root stops,
 * while global slots remain for the lifetime of the type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

public class TutorialActionTargetsStore : TutorialAction {

    public const string Name = "Targets/StoreTargets";

    public enum StoreAction { Replace, Add, Clear, Load }
    private const int StoreSize = 5;

    /// <summary>
    /// Only the inspector range limits Slot. A value outside 0 to 4 makes the array access throw.
    /// </summary>
    [Range(0, StoreSize-1)]
    public int Slot = 0;
    public StoreAction Action;
    public bool UseGlobalStorage;


    protected override string Autoname() { return base.Autoname() + ": " + Action + ", Slot " + Slot; }

    protected override void Begin() {
        // Remove-then-add keeps this instance from subscribing twice to the same root.
        Root.OnStopEvent -= OnOwnerStopped;
        Root.OnStopEvent += OnOwnerStopped;

        StoredData[] useStore;
        if (Action == StoreAction.Clear) {
            // Clearing a per-root slot before any storage exists for that root does nothing.
            if (!UseGlobalStorage) { if (Store.TryGetValue(Root, out useStore)) useStore[Slot] = null; }
            else GlobalStore[Slot] = null;
            Complete(); return;
        }

        // The five-slot array for a root is created on first use.
        if (!UseGlobalStorage) { if (!Store.TryGetValue(Root, out useStore)) { useStore = new StoredData[StoreSize]; Store.Add(Root, useStore); } }
        else useStore = GlobalStore;

        StoredData data = useStore[Slot];
        // A slot is filled lazily, so loading from an empty slot leaves both target lists empty.
        if (data == null) { data = new StoredData(); useStore[Slot] = data; }
        switch (Action) {
            case StoreAction.Replace:
                data.Entities.Clear();
                data.UI.Clear();
                data.Entities.AddRange(Owner.Targets);
                data.UI.AddRange(Owner.UITargets);
                break;
            case StoreAction.Add:
                // Add appends without checking, so the same target can end up stored twice.
                data.Entities.AddRange(Owner.Targets);
                data.UI.AddRange(Owner.UITargets);
                break;
            case StoreAction.Load:
                // The owner's lists receive copies, so later changes to targets do not alter the
                // stored slot.
                Owner.Targets.Clear();
                Owner.UITargets.Clear();
                Owner.Targets.AddRange(data.Entities);
                Owner.UITargets.AddRange(data.UI);
                GameCamera.UpdateRestrictions();
                break;
        }
        Complete();
    }

    /// <summary>
    /// Drops every slot of the stopped root at once; the global store is left untouched.
    /// </summary>
    private void OnOwnerStopped(ITutorialStageController _tutorialStageController) { if (!ReferenceEquals(_tutorialStageController, null)) Store.Remove(_tutorialStageController); }


    private static readonly Dictionary<ITutorialStageController, StoredData[]> Store = new Dictionary<ITutorialStageController, StoredData[]>();
    private static readonly StoredData[] GlobalStore = new StoredData[StoreSize];

    private class StoredData {
        public List<EntityBase> Entities = new List<EntityBase>();
        public List<GameObject> UI = new List<GameObject>();
    }
}
