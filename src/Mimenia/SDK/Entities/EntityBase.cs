/*
 * Holds an entity's logic apart from its optional scene model: Create builds the entity from its
 * data, turns each component into per-entity data, registers it with a controller, and queues
 * Start. The model is built on demand by ViewObjectCreate and torn down by ViewObjectDestroy,
 * which keeps its local position so a later rebuild restores it. Serialize and Deserialize save
 * and restore ID, x/z position, source, state and component data under short keys. Static events
 * report creation, destruction and visibility of every entity, while instance events report them
 * for one.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    public abstract class EntityBase : ScriptableObject, ISerializable<JsonObject>
    {
        /// <summary>
        /// Not serialized, so EditorDeserialize never overwrites it.
        /// </summary>
        [NonSerialized]
        public ushort ID;

        protected EntityType entityType;
        private byte m_level;

        private EntityData entityData;

        private EntityState m_currentEntityState;

        public static event Action<EntityBase> OnEntityCreate;
        public static event Action<EntityBase, bool> OnEntityDestroy;
        public static event Action<EntityView, bool> OnEntityVisibility;

        public event Action<bool> OnThisEntityDestroy;
        public event Action<EntityView, bool> OnThisEntityVisibility;
        public event Func<EntityBase, bool> OnThisVisibilityConfirm;

        /// <summary>
        /// Hides ScriptableObject.name: reading gives "&lt;data name&gt; - &lt;ID&gt;", writing
        /// sets the underlying object name.
        /// </summary>
        public new string name
        {
            get { return ToString(); }
            set { base.name = value; }
        }

        public override string ToString()
        {
            return EntityData.name + " - " + ID;
        }

        /// <summary>
        /// Both values come from ID through EntityID; Serialize writes "sId" only when IsDefault is
        /// false.
        /// </summary>
        public bool IsDefault
        {
            get { return EntityID.GetDefault(ID); }
        }

        public ushort IDLocal
        {
            get { return EntityID.GetID(ID); }
        }

        public bool IsTemporary { get; protected set; }

        [CanBeNull]
        public EntityView ViewObject { get; protected set; }

        [CanBeNull]
        public GameObject ViewGameObject
        {
            get { return ViewObject != null ? ViewObject.gameObject : null; }
        }

        private Vector3 viewObjectPosition;

        /// <summary>
        /// Local to the model's parent, which is the controller's transform or the parent entity's
        /// child node. With no model, the getter returns the cached value; the setter always
        /// updates the cache.
        /// </summary>
        public Vector3 ViewObjectPosition
        {
            get
            {
                if (ViewObject != null)
                {
                    return ViewObject.Transform.localPosition;
                }

                return viewObjectPosition;
            }
            set
            {
                viewObjectPosition = value;
                if (ViewObject != null)
                {
                    ViewObject.Transform.localPosition = value;
                }
            }
        }

        /// <summary>
        /// With no model, the getter returns the cached local position and the setter does nothing.
        /// </summary>
        public Vector3 ViewObjectWorldPosition
        {
            get
            {
                if (ViewObject != null)
                {
                    return ViewObject.Transform.position;
                }

                return viewObjectPosition;
            }
            set
            {
                if (ViewObject != null)
                {
                    ViewObject.Transform.position = value;
                    viewObjectPosition = ViewObject.Transform.localPosition;
                }
            }
        }

        public Transform ViewObjectTransform
        {
            get { return ViewObject != null ? ViewObject.Transform : null; }
        }

        public Transform BubbleNode
        {
            get { return ViewObject != null ? ViewObject.BubbleNode : null; }
        }

        public Player Player
        {
            get { return Controller.Player; }
        }

        private EntityBase parent;

        public EntityBase Parent
        {
            get { return parent; }
            // Reparents an existing model at once; with no model, parenting happens when one is
            // created.
            set
            {
                parent = value;
                ViewObjectUpdateParent();
            }
        }

        public JsonObject JSONData { get; set; }

        public byte Level
        {
            get { return m_level; }
            set { m_level = value; }
        }

        public virtual EntityData EntityData
        {
            get { return entityData; }
        }

        public EntityState CurrentEntityState
        {
            get { return m_currentEntityState; }
            set { StateChange(value); }
        }

        /// <summary>
        /// OnStateChanged may replace the requested state, and components see the replacement. They
        /// are told before the field changes, so CurrentEntityState still holds the old state
        /// during their callbacks.
        /// </summary>
        public void StateChange(EntityState _newState)
        {
            EntityState last = m_currentEntityState;
            _newState = OnStateChanged(_newState);
            foreach (var data in componentData)
            {
                data.OnStateChanged((byte) _newState);
            }

            m_currentEntityState = _newState;
            OnAfterStateChanged(_newState);
        }

        public void StateChange(iComponentData _sender, EntityState _newState)
        {
            CurrentEntityState = _newState;
        }

        public void StateReset(iComponentData _sender)
        {
            StateChange(_sender, EntityState.DEFAULT);
        }

        protected virtual EntityState OnStateChanged(EntityState _newState)
        {
            return _newState;
        }

        protected virtual void OnAfterStateChanged(EntityState _newState)
        {
        }

        protected virtual void OnLevelChanged(EntityLevelData _levelData)
        {
        }

        protected virtual void Init()
        {
        }

        public virtual void Start()
        {
        }

        /// <summary>
        /// Returns null for null data; a missing ID becomes 0. The position is world space and is
        /// converted into the controller's local space. Init runs only after components, controller
        /// and editor JSON are in place, and Start is deferred to the controller.
        /// </summary>
        public static EntityBase Create(EntityData _data, Vector3 _position, ushort? _id = default(ushort?), EntitiesController _controller = null)
        {
            if (_data == null)
            {
                return null;
            }
            EntityBase entity = (EntityBase)CreateInstance(_data.GetBehaviour());
            entity.entityData = _data;
            entity.ID = _id.HasValue ? _id.Value : (ushort) 0;

            if (_controller == null) {
                // With no controller given, the current player's entity controller is used.
                _controller = Player.Current.Entities;
            }

            _position = _controller.Transform.InverseTransformPoint(_position);
            entity.ViewObjectPosition = _position;
            var comps = _data.ComponentList();
            entity.components = comps;
            // Component data is built in the same order as the component list, one entry per
            // component.
            entity.componentData = new List<iComponentData>(comps.Count);
            foreach (iComponent component in comps)
            {
                entity.componentData.Add(component.MakeData(entity));
            }

            entity.Controller = _controller;
            _controller.AddEntity(entity);
            // Saved editor JSON for this ID, if any, overwrites serialized fields before Init.
            string serializedData = EntitiesController.GetSerializedJSON(entity.ID);
            if (!string.IsNullOrEmpty(serializedData)) {
                entity.EditorDeserialize(serializedData);
            }

            entity.Init();
            _controller.RegisterStart(entity);
            if (OnEntityCreate != null) {
                OnEntityCreate.Invoke(entity);
            }

            return entity;
        }

        /// <summary>
        /// Reuses the entity with the same "eId" when the controller has one; otherwise "sId" must
        /// name a database entry, or null is returned. Only x and z are stored, so y comes from the
        /// existing entity or is 0: with {eId:5, x:2, z:3} and an existing entity at (1,4,7), the
        /// result is (2,4,3).
        /// </summary>
        public static EntityBase Create(JsonObject _data, [NotNull] EntitiesController _controller)
        {
            ushort id = JSONHelper.Get<ushort>(_data, @"eId", (ushort) 0);
            EntityBase savedEntity = _controller.GetEntityByID(id);
            Vector3 entityViewPosition = savedEntity == null
                ? Vector3.zero
                : savedEntity.ViewObjectPosition;

            Vector3 position = new Vector3(
                JSONHelper.Get(_data, @"x", entityViewPosition.x),
                entityViewPosition.y,
                JSONHelper.Get(_data, @"z", entityViewPosition.z)
                );
            if (savedEntity == null)
            {
                int sourceId = JSONHelper.Get(_data, @"sId", -1);
                EntityData sourceData = EntityDatabase.instance[sourceId];
                if (sourceData == null)
                {
                    return null;
                }

                savedEntity = Create(sourceData, position, id, _controller);
            } else
            {
                savedEntity.ViewObjectPosition = position;
            }

            savedEntity.JSONData = _data;
            savedEntity.Deserialize(_data);
            return savedEntity;
        }

        public virtual void Destroy(bool _isClearing = false, bool _removeViewObject = true)
        {
            // Unity's overloaded equality makes a destroyed object compare equal to null.
            if (this == null) {
                Debug.LogError("Trying to destroy already destroyed object");
                return;
            }

            Controller.RemoveEntity(this, _isClearing);
            OnThisEntityDestroy.Execute(_isClearing);
            OnEntityDestroy.Execute(this, _isClearing);
            // With _removeViewObject false, the model stays in the scene but its components get
            // OnViewDisable and it is unlinked from this entity.
            if (_removeViewObject)
            {
                ViewObjectDestroy();
            } else if (ViewObject != null) {
                foreach (var d in componentData) {
                    d.OnViewDisable();
                }
                ViewObject.Entity = null;
            }
            // Component data is torn down only after the model has been destroyed or detached.
            foreach (var d in componentData) {
                d.Destroy();
            }
            DestroyObject(this);
        }

        public virtual void BeforeSerialize()
        {
        }

        /// <summary>
        /// Keys are written only when needed: "sId" for non-default IDs, "st" for a non-default
        /// state, "cm" when at least one component returns data, keyed by its short name. The
        /// result is also stored in JSONData.
        /// </summary>
        public virtual JsonObject Serialize()
        {
            Vector3 position = ViewObjectPosition;
            JsonObject json = new JsonObject
            {
                { @"eId", ID },
                { @"x", position.x },
                { @"z", position.z }
            };
            if (!IsDefault) {
                json[@"sId"] = EntityData.id;
            }
            if (CurrentEntityState != EntityState.DEFAULT) {
                json[@"st"] = (byte) CurrentEntityState;
            }

            JsonObject components = null;
            foreach (var comp in componentData)
            {
                var c = comp.Serialize();
                if (c == null)
                {
                    continue;
                }
                if (components == null)
                {
                    components = new JsonObject();
                }

                components[comp.NameShort()] = c;
            }

            if (components != null)
            {
                json["cm"] = components;
            }

            JSONData = json;
            return json;
        }

        /// <summary>
        /// Component entries are matched by short name and unknown keys are skipped. State is set
        /// last through the setter, so components receive OnStateChanged after their data has
        /// loaded; a missing "st" resets to DEFAULT.
        /// </summary>
        public virtual void Deserialize(JsonObject _data)
        {
            var components = JSONHelper.Get<JsonObject>(_data, @"cm", null);
            if (components != null)
            {
                foreach (var c in components)
                {
                    iComponentData comp = componentData.Find(t => t.NameShort() == c.Key);
                    if (comp != null)
                    {
                        comp.Deserialize((JsonObject) c.Value);
                    }
                }
            }

            CurrentEntityState = (EntityState)JSONHelper.Get<byte>(_data, @"st", (byte) EntityState.DEFAULT);
        }

        public virtual void AfterDeserialize(JsonObject _data)
        {
        }

        /// <summary>
        /// Not serialized, so EditorDeserialize never overwrites it.
        /// </summary>
        [NonSerialized]
        public EntitiesController Controller;

        private List<ScriptableObject> components;

        private List<iComponentData> componentData;

        public EntityView ViewObjectCreate(Vector3 _position)
        {
            ViewObjectPosition = _position;
            return ViewObjectCreate();
        }

        public EntityView ViewObjectCreate()
        {
            return ViewObjectCreate(EntityData);
        }

        protected bool IsInitializing { get; private set; }

        /// <summary>
        /// Returns the existing model if there is one. Every OnThisVisibilityConfirm handler must
        /// return true; the first false stops creation and returns null. IsInitializing stays true
        /// while the model is wired up.
        /// </summary>
        public EntityView ViewObjectCreate(EntityData _entity)
        {
            if (ViewObject != null) {
                return ViewObject;
            }

            if (OnThisVisibilityConfirm != null) {
                foreach (var handler in OnThisVisibilityConfirm.GetInvocationList()) {
                    if (!(bool) handler.DynamicInvoke(this)) {
                        return null;
                    }
                }
            }

            if (_entity == null) {
                Debug.LogError(@"EntityData is null! Cannot create object");
                return null;
            }
            IsInitializing = true;
            GameObject instance = ViewObjectInstantiate(_entity);
            if (instance == null)
            {
                IsInitializing = false;
                return null;
            }

            instance.name = _entity.name;
            EntityView view = instance.GetComponent<EntityView>() ?? instance.AddComponent<EntityView>();
            // Uses the raw transform because the instance is still inactive, so EntityView.Awake
            // has not yet set Transform.
            view.transform.localPosition = ViewObjectPosition;
            view.Entity = this;

            ViewObject = view;
            // Activation runs Awake after Entity is set; the parenting below relies on the
            // Transform that Awake caches.
            instance.SetActive(true);
            ViewObjectUpdateParent();
            foreach (var data in componentData) {
                data.OnViewEnable(ViewObject);
            }

            foreach (var iView in view.ViewInterfaces) {
                iView.Init(this, _entity);
            }

            OnViewEnable();
            // Re-applies the current state so component data and overrides see it with the model
            // present.
            CurrentEntityState = CurrentEntityState;
            // An initialization callback may destroy the model; in that case null is returned and
            // no visibility events fire.
            if (ViewObject == null) {
                Debug.LogError("View Object " + name + " got deleted during initialization event.");
                return null;
            }
            OnThisEntityVisibility.Execute(ViewObject, true);
            OnEntityVisibility.Execute(ViewObject, true);
            IsInitializing = false;
            return ViewObject;
        }

        private void ViewObjectUpdateParent()
        {
            if (ViewObject == null)
            {
                return;
            }

            // Parents under the controller, or under the parent entity's child node, building the
            // parent's model first if it has none. worldPositionStays is false, so the stored
            // local position is kept.
            ViewObject.Transform.SetParent(parent == null ? Controller.Transform : parent.ViewObjectCreate().ChildNode, false);
        }

        protected virtual GameObject ViewObjectInstantiate(EntityData _entity)
        {
            // The prefab is briefly made inactive so the clone starts inactive, then restored.
            _entity.prefab.SetActive(false);
            var instance = Instantiate(_entity.prefab);
            _entity.prefab.SetActive(true);
            return instance;
        }

        protected virtual void OnViewEnable()
        {
        }

        public void ViewObjectDestroy()
        {
            if (ViewObject == null)
            {
                return;
            }

            // Keeps the local position, so a later recreate puts the model back where it stood.
            ViewObjectPosition = ViewObject.Transform.localPosition;
            OnThisEntityVisibility.Execute(ViewObject, false);
            OnEntityVisibility.Execute(ViewObject, false);
            // Errors from disable callbacks are logged so the model is still destroyed.
            try {
                foreach (var d in componentData) {
                    d.OnViewDisable();
                }
                OnViewDisable();
            } catch (Exception e) {
                Debug.LogError(e + "\n" + e.StackTrace);
            }
            // Checked again because disable callbacks may already have cleared the model.
            if (ViewObject != null) {
                ViewObjectDestructor();
                ViewObject = null;
            }
        }

        protected virtual void ViewObjectDestructor() {
            UnityEngine.Object.Destroy(ViewObject.gameObject);
        }

        protected virtual void OnViewDisable()
        {
        }

        public List<iComponentData> GetData()
        {
            return componentData;
        }

        /// <summary>
        /// First component of type TComp, or null if none matches.
        /// </summary>
        protected TComp GetComponent<TComp>() where TComp : ScriptableObject, iComponent
        {
            return components.Find(t => t is TComp) as TComp;
        }

        public T GetViewComponentInChildren<T>() where T : Component
        {
            if (ViewObject == null)
            {
                return null;
            }

            return ViewObject.GetComponentInChildren<T>(true);
        }

        public TData GetData<TData>() where TData : class, iComponentData
        {
            return componentData.Find(t => t is TData) as TData;
        }

        public iComponentData GetData(Type _type)
        {
            return componentData.Find(_type.IsInstanceOfType);
        }

        /// <summary>
        /// Matches on the settings object's type; returns null when no component data carries
        /// TSettings.
        /// </summary>
        public TSettings GetSettings<TSettings>() where TSettings : class, iComponentSettings
        {
            iComponentData data = componentData.Find(t => t.GetSettings is TSettings);

            return (TSettings) (data != null ? data.GetSettings : null);
        }

        /// <summary>
        /// Overwrites this object's serialized fields from the JSON text; non-serialized fields
        /// such as ID and Controller keep their values.
        /// </summary>
        public void EditorDeserialize(string _json) {
            JsonUtility.FromJsonOverwrite(_json, this);
        }
    }
}
