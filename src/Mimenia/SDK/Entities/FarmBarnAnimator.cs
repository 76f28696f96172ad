using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// The barn of a farm: it reacts when a dragged recipe or basket passes over it. Owner is the
    /// farm's map data, set when the farm's view appears.
    /// </summary>
    public class FarmBarnAnimator : MonoBehaviour
    {
        [System.NonSerialized]
        public ComponentMapObjectData Owner;

        private Animator animator;

        /// <summary>
        /// Opens for feeding (a job can begin) or for a harvest.
        /// </summary>
        public void MouseEnter(bool _isFeeding)
        {
            if (animator == null)
                animator = GetComponentInChildren<Animator>(true);
            if (animator != null)
                animator.Play(_isFeeding ? "feed" : "harvest");
        }
    }
}
