using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Tutorial
{
    /// <summary>
    /// A stage made of sub-stages that OnBegin adds in code. The sub-stages run in order under the
    /// same owner and root; when the last one completes, OnStageChangedLast decides whether the
    /// prefab completes. They are removed again when the prefab ends.
    /// </summary>
    public abstract class TutorialPrefab : TutorialStage
    {
        public enum StateRes
        {
            Continue,
            Wait
        }

        private readonly List<GameObject> uiTargets = new List<GameObject>();
        private TutorialStageChain chain;
        private GameObject stagesObject;
        private bool updateEnabled;

        protected TutorialStage currentStage
        {
            get { return chain != null ? chain.Current : null; }
        }

        protected List<GameObject> UITargets
        {
            get { return uiTargets; }
        }

        protected sealed override void Begin()
        {
            ClearStages();
            chain = new TutorialStageChain(TryContinue);
            updateEnabled = false;
            uiTargets.Clear();
            OnBegin();
            if (IsRunning) chain.Start(Owner, Root);
        }

        protected sealed override void End()
        {
            updateEnabled = false;
            if (chain != null) chain.Stop();
            OnEnd();
            ClearStages();
        }

        protected virtual void OnBegin()
        {
        }

        protected virtual void OnEnd()
        {
        }

        /// <summary>
        /// Asked when the last sub-stage has completed, and again by TryContinue.
        /// </summary>
        protected virtual StateRes OnStageChangedLast()
        {
            return StateRes.Continue;
        }

        protected virtual void StageUpdate()
        {
        }

        protected void EnableUpdate()
        {
            updateEnabled = true;
        }

        protected void TryContinue()
        {
            if (IsRunning && OnStageChangedLast() == StateRes.Continue) Complete();
        }

        protected T AddStage<T>() where T : TutorialStage
        {
            return AddStage<T>(-1);
        }

        /// <summary>
        /// Inserts at the given position; a negative one appends.
        /// </summary>
        protected T AddStage<T>(int _index) where T : TutorialStage
        {
            if (stagesObject == null)
            {
                stagesObject = new GameObject(name + " stages");
                stagesObject.transform.SetParent(transform, false);
            }
            T stage = stagesObject.AddComponent<T>();
            if (_index < 0 || _index >= chain.Stages.Count) chain.Stages.Add(stage);
            else chain.Stages.Insert(_index, stage);
            return stage;
        }

        /// <summary>
        /// A text that is not set adds no dialog.
        /// </summary>
        protected TutorialStageDialog AddDialog(StringLocale _text, bool _hideNextButton, UITutorialInterface.TutorialPosition _position, bool _doNotWait = false)
        {
            if (!_StringLocale.IsAssigned(_text)) return null;
            TutorialStageDialog dialog = AddStage<TutorialStageDialog>();
            dialog.Text = _text;
            dialog.HideNextButton = _hideNextButton;
            dialog.Position = _position;
            dialog.DoNotWait = _doNotWait;
            // No speaker: the dialog falls back to the default character.
            dialog.SpeakerObject = null;
            return dialog;
        }

        protected void AddPause()
        {
            AddStage<TutorialActionPause>();
        }

        protected TutorialStage LastStage()
        {
            return chain.Stages.Count > 0 ? chain.Stages[chain.Stages.Count - 1] : null;
        }

        /// <summary>
        /// Stops the current sub-stage and runs on from the given one.
        /// </summary>
        protected void StateChange(TutorialStage _stage)
        {
            if (IsRunning) chain.JumpTo(_stage);
        }

        private void Update()
        {
            if (updateEnabled && IsRunning) StageUpdate();
        }

        private void ClearStages()
        {
            if (stagesObject != null) Destroy(stagesObject);
            stagesObject = null;
        }
    }
}
