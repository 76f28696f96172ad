/*
 * Makes a tappable map object that, while active, sends each tap to ClickerManager and reports a
 * clicker-tap quest event when the click is accepted. Setting IsActive drives its entity state,
 * and each state change updates its animation and clickability.
 */
using UnityEngine;
using Mimenia.SDK.Admanager;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;

namespace Mimenia.SDK.Entities
{
    public class EntityClicker : EntityGarbage
    {
        public bool IsAvailable;
        private bool isActive;
        private ComponentMapObjectData map;

        public bool IsActive
        {
            get { return this.isActive; }
            set
            {
                this.isActive = value;
                // True switches to PRODUCE and false to IDLE, and OnStateChanged then updates the
                // view.
                this.StateChange(value ? EntityState.PRODUCE : EntityState.IDLE);
            }
        }

        protected override void Init()
        {
            base.Init();
            this.map = this.GetData<ComponentMapObjectData>();
            this.map.OnSelectFirst += OnTap;
            this.IsAvailable = true;
        }

        private bool OnTap(bool _isCurrent)
		{
            if (IsActive)
            {
                if (ClickerManager.Instance.DoClick(this))
                {
                    QuestManagerBasic.OnCompleteQuestType.Invoke(QuestType.CLICKER_TAP);
                    IsActive = false;
                }
                // While active, a tap counts as handled even when ClickerManager refuses it; an
                // inactive clicker leaves the tap unhandled.
                return true;
            }
            return false;
        }

        protected override EntityState OnStateChanged(EntityState _newState)
        {
            if (_newState == EntityState.CAN_PRODUCE || _newState == EntityState.IDLE)
            {
                // Re-entering the same state plays "harvest" instead of "idle"; the object is not
                // clickable in CAN_PRODUCE or IDLE.
                this.anims.SwitchToState((this.CurrentEntityState != _newState) ? "idle" : "harvest");
                this.map.IsClickableSet(this, false);
            }
            else
            {
                // Any other state plays "grow", or "ready" when the state repeats, and makes the
                // object clickable again.
                this.anims.SwitchToState((this.CurrentEntityState != _newState) ? "grow" : "ready");
                this.map.IsClickableSet(this, true, 15);
            }
            return _newState;
        }

        protected override void OnViewEnable()
        {
        }

        public override JsonObject Serialize()
        {
            // Returns null in place of saved data.
            return null;
        }
    }
}
