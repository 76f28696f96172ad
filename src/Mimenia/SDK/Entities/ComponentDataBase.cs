/*
 * Holds the runtime links of one entity's component data. The host interface's Setup fills
 * component, entity and settings, casting them to the generic types, and then calls OnInit; Tick
 * calls OnUpdate. View is set and cleared by OnViewEnable and OnViewDisable, and Destroy clears it
 * and sets the destroyed flag. Subclasses that override the view hooks keep View current only by
 * calling the base method.
 */
using System;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Per-entity data of a component. View is set only while the entity's model exists.
    /// </summary>
    [Serializable]
    public abstract class ComponentDataBase<TComponent, TSettings> : iComponentData, iComponentDataHost
        where TComponent : class, iComponent
        where TSettings : class, iComponentSettings
    {
        /// <summary>
        /// These links are [NonSerialized], so only subclass fields are serialized. They are set
        /// only in Setup and stay null until it runs.
        /// </summary>
        [NonSerialized]
        private TComponent component;
        [NonSerialized]
        private TSettings settings;
        [NonSerialized]
        private EntityBase entity;
        [NonSerialized]
        private EntityView view;
        [NonSerialized]
        private bool isDestroyed;

        public TComponent Component
        {
            get { return component; }
        }

        public TSettings Settings
        {
            get { return settings; }
        }

        public iComponentSettings GetSettings
        {
            get { return settings; }
        }

        public EntityBase Entity
        {
            get { return entity; }
        }

        public EntityView View
        {
            get { return view; }
        }

        public bool IsDestroyed
        {
            get { return isDestroyed; }
        }

        void iComponentDataHost.Setup(iComponent _component, EntityBase _entity, iComponentSettings _settings)
        {
            // Each cast throws InvalidCastException if the host passes a component or settings
            // object of another type.
            component = (TComponent) _component;
            entity = _entity;
            settings = (TSettings) _settings;
            // OnInit runs after all three links are set, so overrides can use Component, Entity
            // and Settings.
            OnInit();
        }

        void iComponentDataHost.Tick()
        {
            OnUpdate();
        }

        protected virtual void OnInit()
        {
        }

        /// <summary>
        /// Called by the component as often as its update event says.
        /// </summary>
        protected virtual void OnUpdate()
        {
        }

        public virtual void OnStateChanged(byte _stateIndex)
        {
        }

        public virtual void OnViewEnable(EntityView _viewObject)
        {
            view = _viewObject;
        }

        public virtual void OnViewDisable()
        {
            view = null;
        }

        public virtual void Destroy()
        {
            view = null;
            isDestroyed = true;
        }

        public virtual JsonObject Serialize()
        {
            return new JsonObject();
        }

        public virtual void Deserialize(JsonObject _data)
        {
        }

        public string NameShort()
        {
            // Needs Setup to have run first; before that, component is null.
            return component.NameShort();
        }
    }
}
