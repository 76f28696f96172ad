/*
 * Lets a producer with queue slots count as idle while it still has room for another job, and caps
 * the drop list at six. It plays the "start" animation when a job is enqueued and "end" when one
 * finishes.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;

namespace Mimenia.SDK.Entities
{
    public class EntityBusiness : EntityProducer
    {
        private int maxDropLenght = 6;

        public override bool IsIdle()
        {
            if (jobs.GetQueueSlots() == 0)
            {
                return base.IsIdle();
            }

            // With 3 queue slots and 2 queued jobs this returns true, so StartJob may queue
            // another job; with 3 jobs it returns false.
            return !jobs.GotJob() || jobs.GetJobs().Count < jobs.GetQueueSlots();
        }

        public bool DropIsFull()
        {
            if (!jobs.GotDrop())
            {
                return false;
            }

            return jobs.GetDrop().Length >= maxDropLenght;
        }

        protected override void Init()
        {
            base.Init();
            ComponentAnimatorData anim = GetData<ComponentAnimatorData>();
            if (anim != null)
            {
                jobs.OnProduceEnqueue += (_data, _job) => { anim.SwitchToState("start"); };
                jobs.OnProduceFinish += (_data, _job) => { anim.SwitchToState("end"); };
            }
        }

        public override void Deserialize(JsonObject _data)
        {
            base.Deserialize(_data);
            // After loading, the start animation is restored once the colliders are active, and
            // the handler removes itself on its first call.
            MapObject.OnAllCollidersActivated += TurnOnAnimations;
        }

        private void TurnOnAnimations()
        {
            if (jobs.GotJob())
            {
                ComponentAnimatorData anim = GetData<ComponentAnimatorData>();
                if (anim != null)
                {
                    anim.SwitchToState("start");
                }
            }

            MapObject.OnAllCollidersActivated -= TurnOnAnimations;
        }
    }
}
