using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Component asset: makes a TData for each entity, gives it the entity type's settings (or the
    /// component's own defaults when the type has none) and updates the live data objects.
    /// </summary>
    public abstract class ComponentBase<TSettings, TData> : ScriptableObject, iComponent
        where TSettings : ComponentSettingsBase
        where TData : class, iComponentData, new()
    {
        [SerializeField]
        private TSettings defaultSettings;

        [NonSerialized]
        private readonly List<TData> items = new List<TData>();
        [NonSerialized]
        private UpdateEvent? updateMode;

        public abstract string NameShort();

        public abstract string NameFull();

        public UpdateEvent UpdateMode
        {
            get
            {
                if (!updateMode.HasValue)
                {
                    var attr = (ComponentUpdateAttribute) Attribute.GetCustomAttribute(GetType(), typeof(ComponentUpdateAttribute));
                    updateMode = attr != null ? attr.Event : UpdateEvent.EveryFrame;
                }
                return updateMode.Value;
            }
        }

        public TSettings DefaultSettings
        {
            get { return defaultSettings != null ? defaultSettings : (defaultSettings = CreateInstance<TSettings>()); }
        }

        public virtual void Init()
        {
        }

        public iComponentData MakeData(EntityBase _entity)
        {
            TSettings settings = _entity.EntityData != null ? _entity.EntityData.GetSettings<TSettings>() : null;
            var data = new TData();
            ((iComponentDataHost) data).Setup(this, _entity, settings != null ? settings : DefaultSettings);
            items.Add(data);
            return data;
        }

        public void Update()
        {
            if (UpdateMode != UpdateEvent.Noone)
                UpdateItems();
        }

        /// <summary>
        /// An update out of turn, e.g. right after loading.
        /// </summary>
        public void ForceUpdate()
        {
            Update();
        }

        private void UpdateItems()
        {
            // Backwards, so data destroyed by an update handler is dropped without skipping others.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (i >= items.Count)
                    continue;
                var host = (iComponentDataHost) items[i];
                if (host.IsDestroyed)
                {
                    items.RemoveAt(i);
                    continue;
                }
                try
                {
                    host.Tick();
                } catch (Exception e)
                {
                    Debug.LogError(NameFull() + ": " + e);
                }
            }
        }
    }

    /// <summary>
    /// Link between a component and the data objects it made.
    /// </summary>
    internal interface iComponentDataHost
    {
        bool IsDestroyed { get; }
        void Setup(iComponent _component, EntityBase _entity, iComponentSettings _settings);
        void Tick();
    }
}
