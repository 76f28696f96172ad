/*
 * Completes a tutorial step based on how many times the Target tutorial has been played. Begin
 * checks at once: if Target is not playing now and its current play count passes the chosen
 * comparison, the step completes. Otherwise it listens to Tutorials.OnEnd and checks again with
 * the count that each end event reports for Target. End removes that handler.
 */
using System;
using Mimenia.SDK.Tutorial;
using UnityEngine;

namespace Mimenia.SDK.Tutorial
{
    public class TutorialConditionPlayCount : TutorialCondition
    {
        public enum ConditionType : int
        {
            NotPlayed,          // Returns Count == 0
            Played,             // Count > 0
            ExactValue,
            MoreThan,
            LessThan
        }

        public const string Name = "Conditions/TutorialPlayCount";

        public Tutorial Target;
        public ConditionType Type;
        public short Count;

        protected override void Begin()
        {
            if(!Tutorials.IsPlaying(Target) && CheckCondition(Tutorials.PlayCount(Target)))
            {
                Complete();
            }
            else
            {
                Tutorials.OnEnd += OnTutorial;
            }
        }

        protected override void End()
        {
            Tutorials.OnEnd -= OnTutorial;
        }

        /// <summary>
        /// Compares a play count against Type. ExactValue, MoreThan and LessThan use the Count
        /// field. For example, with Count 2, MoreThan is true for a count of 3 but false for 2, and
        /// LessThan is true for 1. A Type value outside the listed cases leaves res false.
        /// </summary>
        bool CheckCondition(int _playCount)
        {
            var res = false;
            switch(Type)
            {
                case ConditionType.NotPlayed:
                    res = _playCount == 0;
                    break;
                case ConditionType.Played:
                    res = _playCount > 0;
                    break;
                case ConditionType.ExactValue:
                    res = _playCount == Count;
                    break;
                case ConditionType.MoreThan:
                    res = _playCount > Count;
                    break;
                case ConditionType.LessThan:
                    res = _playCount < Count;
                    break;
            }
            return res;
        }

        void OnTutorial(Tutorial _tutorial, int _playCount)
        {
            // End events for other tutorials are ignored, even when their count would pass the
            // check.
            if(_tutorial == Target && CheckCondition(_playCount))
            {
                Complete();
            }
        }
    }
}
