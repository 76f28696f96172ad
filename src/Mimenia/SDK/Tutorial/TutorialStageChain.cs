using System;
using System.Collections.Generic;

namespace Mimenia.SDK.Tutorial
{
    /// <summary>
    /// Runs stages one after another for a tutorial or a prefab stage. A stage that completes
    /// while it begins does not nest the next one inside it: the loop in Advance starts it.
    /// </summary>
    internal class TutorialStageChain
    {
        public readonly List<TutorialStage> Stages = new List<TutorialStage>();

        private readonly Action onFinished;
        private TutorialBase owner;
        private ITutorialStageController root;
        private int index = -1;
        private bool advancing;
        private bool advanceAgain;

        public TutorialStageChain(Action _onFinished)
        {
            onFinished = _onFinished;
        }

        public TutorialStage Current
        {
            get { return index >= 0 && index < Stages.Count ? Stages[index] : null; }
        }

        public void Start(TutorialBase _owner, ITutorialStageController _root)
        {
            owner = _owner;
            root = _root;
            JumpTo(0);
        }

        /// <summary>
        /// Stops the current stage and runs the chain again from the given one.
        /// </summary>
        public void JumpTo(TutorialStage _stage)
        {
            int i = Stages.IndexOf(_stage);
            if (i >= 0) JumpTo(i);
        }

        public void Stop()
        {
            TutorialStage current = Current;
            index = Stages.Count;
            if (current != null) current.Stop();
        }

        private void JumpTo(int _index)
        {
            TutorialStage current = Current;
            index = _index - 1;
            if (current != null) current.Stop();
            Advance();
        }

        private void OnStageComplete(TutorialStage _stage)
        {
            if (_stage == Current) Advance();
        }

        private void Advance()
        {
            if (advancing)
            {
                advanceAgain = true;
                return;
            }
            advancing = true;
            try
            {
                do
                {
                    advanceAgain = false;
                    index++;
                    if (index >= Stages.Count)
                    {
                        // A restart from the finish handler sets advanceAgain and runs on.
                        index = Stages.Count;
                        onFinished();
                    }
                    else
                    {
                        Stages[index].Run(owner, root, OnStageComplete);
                    }
                }
                while (advanceAgain);
            }
            finally
            {
                advancing = false;
            }
        }
    }
}
