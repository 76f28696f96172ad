/*
 * Connects an entity's job queue to map clicks and to its animator. Selecting the entity tries to
 * claim a finished drop, and the start of production switches the animator to "start". The
 * animator switches to "end" only when, after a job finishes, GotJob reports no job left. Nothing
 * is wired without a job queue, and each link is skipped if its component data is missing.
 */
using Mimenia.SDK.Entities;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Представляет работу, выполняемую сущностью
    /// </summary>
    [RequireComponent(typeof (ComponentJobQueue), typeof (ComponentAnimator))]
    public class EntityCrafter : EntityBase
    {
        protected override void Init ()
        {
            base.Init();
            
            var queue = GetData <ComponentJobQueueData>();
            if (queue != null)
            {
                var component = GetData<ComponentMapObjectData>();
                if (component != null)
                    component.OnSelectFirst += (_isCurrent) =>
                    {
                        return OnClick(queue, _isCurrent);
                    };

                var anim = GetData<ComponentAnimatorData>();
                if ( anim != null )
                {
                    queue.OnProduceBegin += (_data, _job) =>
                    {
                        anim.SwitchToState("start");
                    };
                    queue.OnProduceFinish += (_data, _job) =>
                    {
                        if ( !_data.GotJob() )
                            anim.SwitchToState("end");
                    };
                }

            }
        }

        /// <summary>
        /// Only a click in the player's own city claims the drop; the result tells the map whether the
        /// click was consumed.
        /// </summary>
        private bool OnClick ( ComponentJobQueueData _data, bool _isCurrent )
        {
            // ClaimDrop is not called at all for a click that is not current, because &&
            // short-circuits.
            return _isCurrent && _data.ClaimDrop(false);
        }
    }
}
