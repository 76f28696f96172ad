using System;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Construction site of a bought building (Entity). It stands in for that building: EntityData
    /// is the building's data, so counts and lookups by data include it. After placing and paying
    /// it runs the build time as a job under its own tent model; a tap on the finished site (after
    /// paying any finalize price) replaces it with the building.
    /// </summary>
    [RequireComponent(typeof(ComponentJobQueue), typeof(ComponentMapObject))]
    public class EntityBuilder : EntityBase
    {
        public static event Action<EntityBuilder, bool> OnGlobalConfirm;
        public static event Action<EntityBase, bool> OnGlobalBuilt;
        public static event Action<EntityBuilder> OnGlobalPlaced;

        public int EntityID = -1;

        private EntityBuildData pack;
        private bool isConfirmed;
        private bool takeMoney;
        private bool isBuilt;
        private bool fromStorage;
        private ComponentJobQueueData jobs;
        private ComponentMapObjectData map;

        /// <summary>
        /// The database entry with the EntityBuilder behaviour: the construction site itself.
        /// </summary>
        public static EntityData DatabaseEntry
        {
            get
            {
                List<DatabaseEntry> list = EntityDatabase.instance.GetByBehaviour<EntityBuilder>();
                return list != null && list.Count > 0 ? (EntityData) list[0] : null;
            }
        }

        public EntityData Entity
        {
            get { return EntityID >= 0 ? EntityDatabase.instance[EntityID] : null; }
            set { EntityID = value != null ? value.id : -1; }
        }

        public override EntityData EntityData
        {
            get { return Entity ?? base.EntityData; }
        }

        public EntityBuildData Pack
        {
            get
            {
                if (pack == null && Entity != null)
                    pack = Entity.GetPack(Player);
                return pack ?? (pack = new EntityBuildData());
            }
        }

        public bool IsConfirmed
        {
            get { return isConfirmed; }
        }

        /// <summary>
        /// Puts a site for _entity under the pointer and starts placing it: a drop on free cells
        /// confirms (paying the pack price when _takeMoney), a cancel removes it.
        /// </summary>
        public static EntityBuilder CreateDraggable(EntityData _entity, bool _takeMoney)
        {
            // A fence is no building of its own: it goes around the house it is dropped on.
            if (_entity != null && _entity.Category == EntityCategory.Fence)
            {
                Fences.HouseFenceBuilder.Instance.StartPlacing(_entity, _takeMoney);
                return null;
            }
            EntityData site = DatabaseEntry;
            if (site == null || _entity == null)
            {
                Debug.LogError("Can't find object with EntityBuilder behaviour in the database!");
                return null;
            }
            var settings = _entity.GetSettings<ComponentMapObjectSettings>();
            Vector3 position = GameCamera.instance != null ? GameCamera.instance.ScreenPointToNavCoord() : Vector3.zero;
            position = Map.SnapToNavGrid(position, settings != null ? settings.Size : Vector3.one);

            var builder = (EntityBuilder) Create(site, position);
            builder.takeMoney = _takeMoney;
            builder.IsTemporary = true;
            builder.ApplyEntity(_entity);
            EntityView view = builder.ViewObjectCreate();
            if (view == null)
            {
                builder.Destroy(false, true);
                return null;
            }
            builder.map.mapObject.StartDrag(builder.Confirm, builder.Cancel);
            if (OnGlobalPlaced != null)
                OnGlobalPlaced(builder);
            return builder;
        }

        protected override void Init()
        {
            base.Init();
            jobs = GetData<ComponentJobQueueData>();
            map = GetData<ComponentMapObjectData>();
            map.IsDraggable = false;
            map.OnSelectFirst += OnSelect;
        }

        public void ApplyEntity(EntityData _entity)
        {
            Entity = _entity;
            pack = _entity.GetPack(Player);
            var settings = _entity.GetSettings<ComponentMapObjectSettings>();
            if (settings == null)
                return;
            map.CustomMapSize = settings.Size;
            var logic = settings.GetDragLogic();
            if (logic != null)
                map.IsNodeAvailable = (_object, _data, _node) => logic(_object, Entity, _node);
        }

        /// <summary>
        /// While placing, the site shows the building; once confirmed, its own tent model.
        /// </summary>
        protected override GameObject ViewObjectInstantiate(EntityData _entity)
        {
            EntityData own = base.EntityData;
            return base.ViewObjectInstantiate(isConfirmed && own != null && own.prefab != null ? own : _entity);
        }

        private void Confirm()
        {
            // A building taken out of storage was built already: it goes up at once, with no price and no reward.
            fromStorage = !takeMoney && Player.Entities.GetEntitiesInStorage(Entity.id).Count > 0;
            if (fromStorage)
                Player.Entities.RemoveEntityFromStorage(Entity);
            if (takeMoney && Pack.price > 0)
                Payment.Pay(Pack.Item, StatisticTag.SHOP_BUY, OnPaid, Cancel, ViewGameObject);
            else
                OnPaid();
        }

        private void OnPaid()
        {
            isConfirmed = true;
            IsTemporary = false;
            int time = fromStorage ? 0 : Entity.GetBuildTime(Player);
            if (time <= 0)
            {
                // Built, and its experience paid, before the confirm handlers run: the shop they reopen shows the level reached.
                Build();
                if (OnGlobalConfirm != null)
                    OnGlobalConfirm(this, true);
                return;
            }
            // The job exists before the confirm handlers run, so they can speed it up.
            jobs.AddJob(time);
            ViewObjectDestroy();
            ViewObjectCreate();
            if (OnGlobalConfirm != null)
                OnGlobalConfirm(this, true);
        }

        private void Cancel()
        {
            if (OnGlobalConfirm != null)
                OnGlobalConfirm(this, false);
            if (this != null)
                Destroy(false, true);
        }

        private bool OnSelect(bool _isCurrent)
        {
            if (!_isCurrent || !isConfirmed)
                return true;
            if (jobs.GotJob())
            {
                GUIManager.Instance.OpenWindow<UIProgressInterface>(this);
                return true;
            }
            if (Pack.FinalizePrice != null && Pack.FinalizePrice.Count > 0)
                Payment.Pay(Pack.FinalizePrice, StatisticTag.SHOP_BUY, Build, null, ViewGameObject);
            else
                Build();
            return true;
        }

        /// <summary>
        /// Replaces the site with the building at the same spot and gives the build reward.
        /// </summary>
        public void Build()
        {
            if (isBuilt || this == null)
                return;
            isBuilt = true;
            EntityData data = Entity;
            EntitiesController controller = Controller;
            Vector3 position = ViewObjectWorldPosition;
            Destroy(false, true);

            EntityBase entity = Create(data, position, null, controller);
            if (entity == null)
                return;
            entity.ViewObjectCreate();
            int reward = data.GetBuildReward(entity.Player);
            if (reward > 0 && !fromStorage && ItemDatabase.instance.exp != null)
                entity.Player.Items.AddItem(new Item(ItemDatabase.instance.exp, reward), entity.ViewGameObject, StatisticTag.SHOP_BUY, ProcessMethod.NoCheck, DisplayType.Normal);
            if (OnGlobalBuilt != null)
                OnGlobalBuilt(entity, true);
        }

        public override JsonObject Serialize()
        {
            JsonObject result = base.Serialize();
            if (result == null)
                return null;
            // Saved under its own data, so loading makes a site again.
            if (!IsDefault)
                result["sId"] = base.EntityData.id;
            result["bId"] = EntityID;
            return result;
        }

        public override void Deserialize(JsonObject _data)
        {
            int id = JSONHelper.Get(_data, "bId", -1);
            if (id >= 0 && EntityDatabase.instance[id] != null)
                ApplyEntity(EntityDatabase.instance[id]);
            isConfirmed = true;
            base.Deserialize(_data);
        }
    }
}
