using System;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Pathfinding;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Map state of one entity. While the view exists, mapObject is the MapObject on it. A tap runs
    /// OnObjectSelect: the OnSelectFirst handlers may take it (the first returning true wins), and
    /// otherwise the camera focuses the entity and the entity's window opens.
    /// </summary>
    public class ComponentMapObjectData : ComponentDataBase<ComponentMapObject, ComponentMapObjectSettings>
    {
        private class ClickableOverride
        {
            public object Owner;
            public bool Value;
            public int Priority;
        }

        private readonly List<ClickableOverride> clickable = new List<ClickableOverride>();
        private MapObject.Type objectType;
        private bool isDraggable;
        private bool disney;

        public MapObject mapObject { get; private set; }

        /// <summary>
        /// Handlers get whether the map is the player's own; returning true takes the tap.
        /// </summary>
        public event Func<bool, bool> OnSelectFirst;

        public Func<MapObject, EntityData, GraphNode, bool> IsNodeAvailable { get; set; }

        public Vector3? CustomMapSize { get; set; }

        public bool FocusOnTap { get; set; }

        protected override void OnInit()
        {
            base.OnInit();
            objectType = Settings.ObjectType;
            isDraggable = Settings.Draggable;
            FocusOnTap = true;
        }

        /// <summary>
        /// Cells the entity takes: x and z, y being the height.
        /// </summary>
        public Vector3 MapSize
        {
            get { return CustomMapSize ?? Settings.Size; }
        }

        public MapObject.Type ObjectType
        {
            get { return objectType; }
            set { objectType = value; }
        }

        /// <summary>
        /// Dynamic objects move on their own and hold no cells.
        /// </summary>
        public bool IsDynamic
        {
            get { return objectType == MapObject.Type.Unit; }
            set
            {
                objectType = value ? MapObject.Type.Unit : (Settings.ObjectType == MapObject.Type.Unit ? MapObject.Type.House : Settings.ObjectType);
                if (mapObject != null)
                    mapObject.ApplyToMap();
            }
        }

        /// <summary>
        /// False also while the MapObject itself is set not draggable.
        /// </summary>
        public bool IsDraggable
        {
            get { return isDraggable && (mapObject == null || mapObject.Draggable); }
            set { isDraggable = value; }
        }

        #region clickable
        /// <summary>
        /// The value set with the highest priority wins (the later one on a tie); true when nobody
        /// set one.
        /// </summary>
        public bool IsClickable
        {
            get
            {
                ClickableOverride best = null;
                foreach (var item in clickable)
                {
                    if (best == null || item.Priority >= best.Priority)
                        best = item;
                }
                return best == null || best.Value;
            }
        }

        public void IsClickableSet(object _owner, bool _value, int _priority = 0)
        {
            clickable.RemoveAll(t => t.Owner == _owner);
            clickable.Add(new ClickableOverride { Owner = _owner, Value = _value, Priority = _priority });
        }

        public void IsClickableReset(object _owner)
        {
            clickable.RemoveAll(t => t.Owner == _owner);
        }
        #endregion

        #region view
        public override void OnViewEnable(EntityView _viewObject)
        {
            base.OnViewEnable(_viewObject);
            // On the map the model goes by its entity type's name and the entity's id ("Storage#21"), so two
            // houses of one type are told apart when tapped.
            if (Entity != null && Entity.EntityData != null)
                _viewObject.name = Entity.EntityData.name + "#" + Entity.ID;
            var obj = _viewObject.GetComponent<MapObject>();
            if (obj == null)
                obj = _viewObject.gameObject.AddComponent<MapObject>();
            mapObject = obj;
            obj.data = this;
            foreach (var barn in _viewObject.GetComponentsInChildren<FarmBarnAnimator>(true))
                barn.Owner = this;
            obj.ApplyToMap();
            if (disney)
                StartDisney();
        }

        public override void OnViewDisable()
        {
            if (mapObject != null)
            {
                if (Map.HasInstance && Map.instance.CurrenltyDragged == mapObject)
                    Map.instance.DeselectCurrentMapObject(mapObject.transform);
                mapObject.RemoveFromMap();
                if (mapObject.data == this)
                    mapObject.data = null;
                mapObject = null;
            }
            base.OnViewDisable();
        }

        public override void Destroy()
        {
            OnViewDisable();
            base.Destroy();
        }
        #endregion

        #region selection
        /// <summary>
        /// A tap on the entity. Tapping the object being placed confirms the placement.
        /// </summary>
        public void OnObjectSelect()
        {
            if (Entity == null)
                return;
            var map = Map.instance;
            if (mapObject != null && map.CurrenltyDragged == mapObject)
            {
                map.Drop();
                return;
            }
            if (!IsClickable)
                return;

            bool isCurrent = Entity.Player != null && Entity.Player.IsCurrent();
            map.Select(mapObject);
            if (OnSelectFirst != null)
            {
                foreach (Func<bool, bool> handler in OnSelectFirst.GetInvocationList())
                {
                    if (handler(isCurrent))
                        return;
                }
            }

            if (FocusOnTap && Entity.ViewObjectTransform != null && GameCamera.instance != null)
                GameCamera.instance.ShowObject(Entity.ViewObjectTransform);
            if (isCurrent)
                OpenWindow(Entity);
        }

        /// <summary>
        /// The window an entity opens when no handler took the tap.
        /// </summary>
        private static void OpenWindow(EntityBase _entity)
        {
            var gui = GUIManager.Instance;
            if (gui == null)
                return;
            var jobs = _entity.GetData<ComponentJobQueueData>();
            // The railway station leaves the tap while its train is away (EntityExportParts.OnSelect): calling it early.
            if (_entity is EntityExportParts && ((EntityExportParts)_entity).SecondsTillArrival > 0)
                gui.OpenWindow<UISpeedUpTrain>(_entity);
            else if (_entity is EntityBuilder || _entity is EntityRepairable)
            {
                if (jobs != null && jobs.GotJob())
                    gui.OpenWindow<UIProgressInterface>(_entity);
            }
            else if (Boiler.Instance != null && Boiler.Instance.BoilerEntityBase == _entity)
                gui.OpenWindow<UIBoiler>(_entity);
            else if (_entity is EntityBusiness)
                gui.OpenWindow<UIFactory>(_entity);
            else if (_entity is EntityProducer)
                gui.OpenWindow<UIProduceInterface>(_entity);
            else if (_entity is EntityGarbage)
                gui.OpenWindow<UIGarbageInterface>(_entity);
            else if (_entity is EntitySpecialCitizen)
                gui.OpenWindow<UISpecialMobsInterface>(_entity);
            else if (_entity is EntityCitizen)
                gui.OpenWindow<UIMobsInterface>(_entity);
            else if (_entity is EntityDecoration)
                gui.OpenWindow<UIDecorHint>(_entity);
            else if (_entity is EntityCustomer)
            {
                // A customer waiting at the stall shows its order.
                if (((EntityCustomer)_entity).IsWaitingForQuest)
                    UIShopInTouristZoneInterface.Show((EntityCustomer)_entity);
            }
            else if (_entity is Festival)
                gui.OpenWindow<UINewFestivalInterface>(_entity);
            else if (EntityDatabase.instance != null && _entity.EntityData.id == EntityDatabase.instance.storeId)
                UINewStorage.Show();
            // The boat desk, the boat quests' target (QuestManagerBoat.GetTarget), opens the boat's cargo.
            else if (_entity.Player != null && _entity.Player.GetComponent<Quests.QuestManagerBoat>() is Quests.QuestManagerBoat boatQuests
                     && boatQuests.GetTarget() == _entity)
                UIBoatInterface.Show();
            else if (jobs != null && jobs.GotJob())
                gui.OpenWindow<UIProgressInterface>(_entity);
        }
        #endregion

        #region effects
        /// <summary>
        /// The festival effect: the model pulses while production runs under a festival bonus.
        /// </summary>
        public void StartDisney()
        {
            disney = true;
            if (mapObject != null)
                mapObject.SetPulse(true);
        }

        public void StopDisney()
        {
            disney = false;
            if (mapObject != null)
                mapObject.SetPulse(false);
        }

        /// <summary>
        /// A short squash of the model, played when production starts or is collected.
        /// </summary>
        public void Pump()
        {
            if (mapObject != null)
                mapObject.Pump();
        }
        #endregion
    }
}
