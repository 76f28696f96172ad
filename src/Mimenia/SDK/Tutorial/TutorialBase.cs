/*
 * Drives a tutorial through a TutorialStageChain built on the first Begin. Begin resets the shared
 * target lists, runs OnStarted and the global start event, then starts the chain. The chain's end
 * calls Stop(true), while Stop() and OnDestroy end the tutorial as not completed. Stop runs
 * OnStopped, then the instance event, then the global one.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

namespace Mimenia.SDK.Tutorial
{
    /// <summary>
    /// Runs its stages in order and holds the targets they share. Without a stage list it runs
    /// the stages on its object and its direct children, in hierarchy order.
    /// </summary>
    public class TutorialBase : MonoBehaviour, ITutorialStageController
    {
        public static event Action<TutorialBase> OnGlobalStartEvent;
        public static event Action<TutorialBase> OnGlobalStopEvent;

        public event Action<ITutorialStageController> OnStopEvent;

        [SerializeField]
        protected List<TutorialStage> Stages = new List<TutorialStage>();

        [Tooltip("Слабые туториалы не препятствуют сохранению игры.")]
        [SerializeField]
        private bool isWeak;

        private readonly List<EntityBase> targets = new List<EntityBase>();
        private readonly List<GameObject> uiTargets = new List<GameObject>();
        private TutorialStageChain chain;

        public List<EntityBase> Targets
        {
            get { return targets; }
        }

        public List<GameObject> UITargets
        {
            get { return uiTargets; }
        }

        public bool IsWeak
        {
            get { return isWeak; }
            set { isWeak = value; }
        }

        public bool IsPlaying { get; private set; }

        public TutorialStage CurrentStage
        {
            get { return chain != null ? chain.Current : null; }
        }

        /// <summary>
        /// Starts from the first stage with no targets; a tutorial already playing is left alone.
        /// </summary>
        public virtual void Begin()
        {
            if (IsPlaying) return;
            if (chain == null)
            {
                // The chain and its stage list are built only once, so stages added to Stages
                // after the first Begin are not played; null entries are left out.
                chain = new TutorialStageChain(() => Stop(true));
                if (Stages.Count == 0) CollectStages();
                chain.Stages.AddRange(Stages.FindAll(s => s != null));
            }
            // IsPlaying is set before the chain starts, so a Begin called from inside a stage
            // returns at once.
            IsPlaying = true;
            targets.Clear();
            uiTargets.Clear();
            OnStarted();
            if (OnGlobalStartEvent != null) OnGlobalStartEvent(this);
            chain.Start(this, this);
        }

        public void Stop()
        {
            Stop(false);
        }

        private void Stop(bool _completed)
        {
            if (!IsPlaying) return;
            // The flag is cleared before chain.Stop and the callbacks, so a Stop reached again
            // from them, or from the chain's own end, does nothing.
            IsPlaying = false;
            chain.Stop();
            OnStopped(_completed);
            if (OnStopEvent != null) OnStopEvent(this);
            if (OnGlobalStopEvent != null) OnGlobalStopEvent(this);
        }

        protected virtual void OnStarted()
        {
        }

        protected virtual void OnStopped(bool _completed)
        {
        }

        protected virtual void OnDestroy()
        {
            Stop(false);
        }

        private void CollectStages()
        {
            // The tutorial's own stages come first, then each direct child's in sibling order;
            // deeper descendants are not searched.
            Stages.AddRange(GetComponents<TutorialStage>());
            foreach (Transform child in transform)
            {
                Stages.AddRange(child.GetComponents<TutorialStage>());
            }
        }
    }
}
