using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace Mimenia.SDK.Tutorial
{
    /// <summary>
    /// One step of a tutorial or quest. Its runner calls Run; the step works in Begin and reports
    /// with Complete, which calls End and lets the runner go on. A step that never completes holds
    /// its runner on it.
    /// </summary>
    public abstract class TutorialStage : MonoBehaviour
    {
        private Action<TutorialStage> onComplete;
        private bool running;

        public TutorialBase Owner { get; private set; }
        public ITutorialStageController Root { get; private set; }
        public bool IsComplete { get; private set; }
        public bool IsRunning { get { return running; } }

        public void Run(TutorialBase _owner, ITutorialStageController _root, Action<TutorialStage> _onComplete)
        {
            Owner = _owner;
            Root = _root;
            onComplete = _onComplete;
            IsComplete = false;
            running = true;
            Begin();
        }

        /// <summary>
        /// Ends a running step without completing it, as when its runner stops or jumps elsewhere.
        /// </summary>
        public void Stop()
        {
            if (!running) return;
            running = false;
            StopAllCoroutines();
            CallEnd();
        }

        protected virtual void Begin()
        {
        }

        protected virtual void End()
        {
        }

        /// <summary>
        /// Only a running step completes, so late callbacks after a stop or a second call do
        /// nothing.
        /// </summary>
        protected void Complete()
        {
            if (!running) return;
            running = false;
            IsComplete = true;
            CallEnd();
            if (onComplete != null) onComplete(this);
        }

        // A failing End is logged and does not hold up the runner.
        private void CallEnd()
        {
            try
            {
                End();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        protected void CompleteDelayed(float _seconds)
        {
            StartCoroutine(CompleteAfter(_seconds));
        }

        private IEnumerator CompleteAfter(float _seconds)
        {
            yield return new WaitForSeconds(_seconds);
            Complete();
        }

        /// <summary>
        /// The name a step is listed under: its Name constant, else its class name.
        /// </summary>
        protected virtual string Autoname()
        {
            FieldInfo field = GetType().GetField("Name", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            string name = field != null && field.IsLiteral ? field.GetRawConstantValue() as string : null;
            return string.IsNullOrEmpty(name) ? GetType().Name : name;
        }

        /// <summary>
        /// How many player actions the step asks for; a step that runs by itself costs nothing.
        /// </summary>
        public virtual int GetCost()
        {
            return 0;
        }
    }
}
