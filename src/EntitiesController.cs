/*
 * Keeps a player's entities: it hands out packed IDs, holds the live entity list and a storage
 * list of entity data, queues newly registered entities so their Start and view creation run in
 * later frames, and saves and restores all of this as JSON. IDs flow from GetNextID into AddEntity
 * and go back into freeIDs or removed through RemoveEntity. Serialize writes those lists, and
 * Deserialize reads them before rebuilding editor defaults and saved entities. BeforeDeserialize
 * must run before Deserialize, because Deserialize adds to freeIDs and removed without clearing
 * them. The show coroutine and the lookup table of defaults are static, so every instance shares
 * them.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EntityDefault = EntitiesController.EntityDefault;

public class EntitiesController: PlayerStored
{
    [HideInInspector] public Transform Transform;
    /// <summary>
    /// The first unpacked value GetNextID hands out for either kind of entity; lower values can
    /// only come back through freeIDs.
    /// </summary>
    public const ushort START_ID         = 10;
    public const string NameShort = "en";
    public const string NameFull  = "Entities";
    public static event Action<EntitiesController> OnLoaded;

    /// <summary>
    /// Filled in Awake; Update and ForceUpdate iterate it, so both depend on Awake having run.
    /// </summary>
    private List<iComponent> components;
    /// <summary>
    /// Static, so one show pass is shared by all controllers; Loading reports whether it is
    /// running.
    /// </summary>
    private static Coroutine showRoutine;

    /// <summary>
    /// False during the first frame of a show pass, which lets RegisterStart put ordinary entities
    /// at the front of the show queue; true afterwards, so later entities are appended.
    /// </summary>
    private bool noInsert = false;

    [HideInInspector] [SerializeField] private EntityDefault[] defaults;
    /// <summary>
    /// Built on the first GetDefaults call and never rebuilt.
    /// </summary>
    private static Dictionary<ushort, EntityDefault> defaultsSearch = null;
    /// <summary>
    /// Next fresh unpacked ID for non-default entities, saved under "max"; maxIdDef is the counter
    /// for defaults and is kept only as a serialized field, not in the JSON.
    /// </summary>
    [SerializeField][HideInInspector] private ushort maxId    = START_ID;
    [HideInInspector] [SerializeField] private ushort maxIdDef = START_ID;

    /// <summary>
    /// Holds unpacked IDs of removed non-default entities; GetNextID takes from index 0.
    /// </summary>
    private readonly List<ushort> freeIDs                     = new List<ushort>(32); // Freed IDs.
    private readonly List<EntityData> entitiesInStorage       = new List<EntityData>();
    private readonly List<EntityBase> entities                = new List<EntityBase>();
    /// <summary>
    /// Packed IDs of default entities removed outside a clear; Deserialize does not regenerate
    /// these defaults.
    /// </summary>
    private readonly List<ushort> removed                     = new List<ushort>();

    /// <summary>
    /// Queues filled by RegisterStart and drained by CallStart and CallShow; customers go to
    /// entitiesToShowLast, so their views are created after the other queued entities of the same
    /// round.
    /// </summary>
    private List<EntityBase> entitiesToStart                  = new List<EntityBase>(100);
    private List<EntityBase> entitiesToShow                   = new List<EntityBase>(100);
    private List<EntityBase> entitiesToShowLast               = new List<EntityBase>(20);

    /// <summary>
    /// Example: with freeIDs empty and maxId 12, a non-default gets 12 and maxId becomes 13; with
    /// freeIDs [7, 9] it gets 7 and freeIDs becomes [9]. Defaults never draw from freeIDs. The
    /// result is packed with the default flag by EntityID.GetValue, so it is not the raw counter
    /// value.
    /// </summary>
    public ushort GetNextID(bool _isDefault)
    {
        ushort result;

        if (_isDefault) result = maxIdDef++;
        else if (freeIDs.Count > 0)
        {
            result = freeIDs[0];
            freeIDs.RemoveAt(0);
        } else result = maxId++;

        return EntityID.GetValue(result, _isDefault);
    }

    #region interface 
    public override string GetNameShort () { return NameShort; }
    public override string GetNameFull  () { return NameFull;  }

    public int storageCount() {
      return entitiesInStorage.Count;
    }

    public List<EntityData> GetEntitiesInStorage(EntityCategory _category)
    {
        return entitiesInStorage.FindAll((EntityData _e) => { return _e.Category == _category; });
    }

    public List<EntityData> GetEntitiesInStorage(int id)
    {
        return entitiesInStorage.FindAll((EntityData _e) => { return _e.id == id; });
    }

    public void AddEntityInStorage(EntityBase entity, bool _forced = false)
    {
        // Storage is refused only when the item count already exceeds the size, not when it equals
        // it; the extend-storage UI then opens and the entity is left untouched.
        if (!_forced && Player.Current.Items.StorageItemsCount() > Player.Current.Items.Size)
        {
            UIExtendStorageInterface.Show();
            return;
        }
        // The entity is destroyed before its data is added, so storage keeps only the EntityData
        // and not the instance or its state; Serialize writes just the data id.
        entity.Destroy(false, true);
        entitiesInStorage.Add(entity.EntityData);
    }

    public void RemoveEntityFromStorage(EntityBase entity) {
      entitiesInStorage.Remove(entity.EntityData);
    }

    public void RemoveEntityFromStorage(EntityData entity) {
      entitiesInStorage.Remove(entity);
    }

    public void SaleEntity(EntityBase entity, Item priceItem, bool isClearing = false)
    {
        entity.Destroy(isClearing, true);
        Player.Items.AddItem(priceItem, entity.ViewGameObject, StatisticTag.Trade_Sell_Item, ProcessMethod.Trade, DisplayType.Normal);
    }

    public void AddEntity(EntityBase _entity)
    {
        // An ID of 0 means unassigned; entities that arrive with an ID, such as defaults or loaded
        // ones, keep it.
        if (_entity.ID == 0) _entity.ID = GetNextID(_entity.IsDefault);
        entities.Add(_entity);
    }

    /// <summary>
    /// Counts the entities of the same data id whose ID is at most this one's, giving a 1-based
    /// position by ID order. trace is built but never returned.
    /// </summary>
    public int GetEntityNo(EntityBase pEntity) {
      // Comparisons use packed IDs. Example: entities of the same data with IDs 12, 20 and 31 and
      // pEntity.ID 20 give 2.
      var list = GetEntities(pEntity.EntityData.id);
      var number = 0;
      var trace = string.Empty;
      for (int i = list.Count - 1; i >= 0; i--) {
        if (list[i].ID < pEntity.ID) {
          number++;
          trace += $" {list[i].ID} ";
        }
        else if (list[i].ID == pEntity.ID) {
          number++;
          trace += $" [{list[i].ID}] ";
        }
        else {
          trace += $" ({list[i].ID}) ";
        }
      }
      return number;
    }

    public void RemoveEntity(EntityBase _entity, bool _isClearing = false)
    {
        // Outside a clear, a removed default is recorded so it is not regenerated on load, and a
        // non-default's unpacked ID is freed for reuse; during a clear neither list changes.
        if (!_isClearing && _entity.IsDefault) removed.Add(_entity.ID);
        if (!_entity.IsDefault && !_isClearing) freeIDs.AddOnce(EntityID.GetID(_entity.ID));
        entities.Remove(_entity);
    }

    public EntityBase GetEntityByID(ushort _id)
    {
        return entities.Find((EntityBase _e) => { return _e.ID == _id; });
    }

    public List<EntityBase> GetEntities()
    {
        // Returns the live list itself, so a caller that changes it changes the controller's list.
        return entities;
    }

    public EntityBase GetEntity(string _name)
    {
        return entities.Find((EntityBase t) => { return t.EntityData.name == _name; });
    }

    public EntityBase GetEntity(EntityData _data)
    {
        return entities.Find((EntityBase t) => { return t.EntityData == _data; });
    }

    public EntityBase GetEntity(EntityCategory _category)
    {
        return entities.Find((EntityBase t) => { return t.EntityData.Category == _category; });
    }

    public T GetEntity<T>() where T: EntityBase
    {
        // Find returns null when nothing matches, and casting that null to T yields null.
        return (T)entities.Find((EntityBase t) => { return t is T; });
    }

    public T GetEntity<T>(EntityCategory _category) where T: EntityBase
    {
        return (T)entities.Find((EntityBase t) => { return t.EntityData.Category == _category && t is T; });
    }

    public List<EntityBase> GetEntities(int id)
    {
        return entities.FindAll((EntityBase _e) => { return _e.EntityData.id == id; });
    }

    public List<EntityBase> GetEntities(EntityCategory _category)
    {
        return entities.FindAll((EntityBase _e) => { return _e.EntityData.Category == _category; });
    }

    public List<EntityBase> GetEntities(EntityCategory _category, int _tagMask)
    {
        // An entity matches if any recipe in its job queue has an item whose TagMask shares a bit
        // with _tagMask. Example: _tagMask 0b0100 against TagMask 0b0110 gives a nonzero AND, so
        // it matches.
        return entities.FindAll((EntityBase _e) => { return _e.EntityData.Category == _category && _e.GetData<ComponentJobQueueData>().Settings.RecipeList.Find((ItemCraftData t) => { return (t.Item.Data.TagMask & _tagMask) > 0; }) != null; });
    }

    public List<EntityBase> GetEntities(DatabaseEntry _shopItem)
    {
        // A null entry gives an empty list rather than matching entities whose data is null.
        if (_shopItem == null) return new List<EntityBase>(0);
        return entities.FindAll((EntityBase _e) => { return _e.EntityData == _shopItem; });
    }

    public List<TBehaviour> GetEntities<TBehaviour>(DatabaseEntry _shopItem) where TBehaviour: class
    {
        List<TBehaviour> result = new List<TBehaviour>();
        foreach (var item in entities)
        {
            if (item.EntityData != _shopItem) continue;
            // The as-cast drops entities that are not TBehaviour, so the result can be shorter
            // than the set matched by data.
            TBehaviour value = item as TBehaviour;
            if (value != null) result.Add(value);
        }

        return result;
    }

    public List<TBehaviour> GetEntities<TBehaviour>(EntityCategory _category) where TBehaviour: class
    {
        List<TBehaviour> result = new List<TBehaviour>();
        foreach (var item in entities)
        {
            if (item.EntityData.Category != _category) continue;
            TBehaviour value = item as TBehaviour;
            if (value != null) result.Add(value);
        }

        return result;
    }

    public List<TBehaviour> GetEntities<TBehaviour>() where TBehaviour: class
    {
        List<TBehaviour> result = new List<TBehaviour>();
        foreach (var item in entities)
        {
            TBehaviour value = item as TBehaviour;
            if (value != null) result.Add(value);
        }

        return result;
    }

    public List<EntityBase> GetEntities(Type _type)
    {
        // IsInstanceOfType also matches subclasses of _type.
        return entities.FindAll(_type.IsInstanceOfType);
    }

    public List<EntityBase> GetEntities(Predicate<EntityBase> _match)
    {
        return entities.FindAll(_match);
    }
    #endregion

    #region main manager
    void Awake()
    {
        Transform = transform;
        // Each component is initialized once here, before Update ever calls it.
        components = EntityDatabase.instance.Components.GetComponents();
        foreach (var component in components)
        {
            component.Init();
        }
    }

    public static bool Loading {
        get {
            // True from the first RegisterStart until CallShow finishes and fires OnLoaded.
            if (showRoutine != null)
                return true;
            return false;
        }
    }

    static Coroutine startRoutine = null;
    public void RegisterStart(EntityBase _entity)
    {
        // Both coroutines start on the first registration and are reset to null when done, so
        // entities registered while one is running join its current pass.
        if (showRoutine == null) showRoutine = StartCoroutine(CallShow());
        if (startRoutine == null) startRoutine = StartCoroutine(CallStart());

        entitiesToStart.Add(_entity);

        switch (_entity.EntityData.Category)
        {
            case EntityCategory.Customer:
                entitiesToShowLast.Add(_entity);
                break;

            default:
                // During the first frame of a pass (noInsert false), a non-default entity, or a
                // default whose category is 0, is inserted at index 0, so it is shown before
                // defaults queued in that frame. After that frame, every entity is appended in
                // arrival order.
                if (noInsert || _entity.IsDefault && _entity.EntityData.Category != 0) entitiesToShow.Add(_entity);
                else entitiesToShow.Insert(0, _entity);
                break;
        }
    }

    private IEnumerator CallStart()
    {
        // Waits for the end of the current frame and then one more frame, so entities registered
        // in that time start together. The loop re-reads Count, so entities added by a Start call
        // are started in the same pass.
        yield return new WaitForEndOfFrame();
        yield return null;
        for (int i = 0; i < entitiesToStart.Count; i++)
        {
            if (entitiesToStart[i] != null)
            {
                try
                {
                    // Each Start is wrapped so that a failing entity is logged and the rest still
                    // start.
                    entitiesToStart[i].Start();
                } catch (Exception ex) {
                    Debug.LogError(entitiesToStart[i].EntityData.name + ": " + ex);
                }
            }
        }

        entitiesToStart.Clear();
        startRoutine = null;
    }

    private IEnumerator CallShow()
    {
        noInsert = false;
        // noInsert stays false only for this first frame.
        yield return null;
        noInsert = true;

        // The outer loop repeats because entities can be queued during the yields; anything added
        // to entitiesToShow while the customer list is being processed is handled in the next
        // round.
        while (entitiesToShow.Count > 0 || entitiesToShowLast.Count > 0)
        {
            int cnt = 0;
            for (int i = 0; i < entitiesToShow.Count; i++)
            {
                if (entitiesToShow[i] == null) continue;

                try
                {
                    entitiesToShow[i].ViewObjectCreate();
                } catch (Exception ex) {
                    Debug.LogError(entitiesToShow[i].EntityData.name + ": " + ex);
                }

                // At most five views are created per frame, counting across both lists within a
                // round. Example: 12 queued entities and no customers yield after the 5th and the
                // 10th, and the last 2 are created in the third frame.
                if (++cnt >= 5)
                {
                    cnt = 0;
                    yield return null;
                }
            }

            // Entities appended during this loop's yields were already processed, because the loop
            // re-reads Count before this clear.
            entitiesToShow.Clear();

            for (int i = 0; i < entitiesToShowLast.Count; i++)
            {
                if (entitiesToShowLast[i] == null) continue;

                try
                {
                    entitiesToShowLast[i].ViewObjectCreate();
                } catch (Exception ex){ Debug.LogError(entitiesToShowLast[i].EntityData.name + ": " + ex);
                }

                if (++cnt >= 5)
                {
                    cnt = 0;
                    yield return null;
                }
            }

            entitiesToShowLast.Clear();
        }

        entitiesToShowLast.Clear();
        entitiesToShow.Clear();
        // Reset before OnLoaded fires, so listeners see Loading as false.
        showRoutine = null;
        noInsert = false;
        OnLoaded.Execute(this);
    }

    void Update()
    {
        foreach (var component in components)
        {
            component.Update();
        }
    }

    /// <summary>
    /// Called at the end of Deserialize, after the restored entities exist.
    /// </summary>
    void ForceUpdate()
    {
        foreach (var component in components)
        {
            component.ForceUpdate();
        }
    }
    #endregion

    #region defaults for editor

    /// <summary>
    /// Reads the defaults of the current player's controller, which need not be this instance.
    /// </summary>
    static EntityDefault[] Defaults {  get { return Player.Current.Entities.defaults; }	}

    [Serializable]
    public class EntityDefault
    {
        public ushort ID;
        public EntityData Entity;
        public Vector3 Position;
        public Transform HierarchyParent;
        public string SerializedInfo;

        public ushort[] Owns;
        public ushort  Parent;
    }

    #endregion

    #region serialization

    public override JsonObject Serialize()
    {
        JsonObject result = new JsonObject();

        // Only maxId is saved; maxIdDef lives in the serialized field.
        result["max"] = maxId;

        List<ushort> tempIDs = new List<ushort>();

        JsonArray arr = new JsonArray(entities.Count);
        // Every non-temporary entity's BeforeSerialize runs in this first loop, before any
        // entity's Serialize runs in the second.
        foreach (EntityBase entity in entities)
        {
            // Temporary entities are not saved, and their IDs go into the free list so they can be
            // reused after loading. A default comes back with its own ID, which stays out of it.
            if (entity.IsTemporary)
            {
                if (!entity.IsDefault) tempIDs.Add(EntityID.GetID(entity.ID));
                continue;
            }

            entity.BeforeSerialize();
        }

        foreach (EntityBase entity in entities)
        {
            if (entity.IsTemporary) continue;

            JsonObject data = entity.Serialize();
            // Entities whose Serialize returns null are left out of the save.
            if (data != null) arr.Add(data);
        }

        result["list"] = arr;
        arr = new JsonArray(entitiesInStorage.Count);
        foreach (EntityData item in entitiesInStorage)
        {
            // Storage is saved as data ids, so several stored entities of one kind produce
            // repeated ids.
            arr.Add(item.id);
        }

        result["stlist"] = arr;
        arr = new JsonArray(removed.Count);
        foreach (ushort item in removed)
        {
            arr.Add(item);
        }

        result["rem"] = arr;

        arr = new JsonArray(freeIDs.Count);

        foreach (ushort item in freeIDs)
        {
            arr.Add(item);
        }

        // Temporary IDs are appended only to the saved free list; the live freeIDs is unchanged
        // until the next load.
        foreach (ushort tempID in tempIDs)
        {
            arr.Add(tempID);
        }

        result["fid"] = arr;
        // Deserialize treats a missing "v" as 1 and handles versions below 3 with deduplication
        // and ID balancing.
        result["v"] = 3;

        return result;
    }

    public override void Deserialize(JsonObject _data)
    {
        int version = _data.Get("v", 1);
        maxId       = _data.Get("max", START_ID);

        JsonArray arr;
        // Older saves are read with AddOnce, which drops duplicate entries; version 3 lists are
        // taken as written.
        if (version < 3)
        {
            arr = _data.GetForced<JsonArray>("fid");
            foreach (object item in arr)
            {
                freeIDs.AddOnce(item.Cast<ushort>());
            }

            arr = _data.GetForced<JsonArray>("rem");
            foreach (object item in arr)
            {
                removed.AddOnce(item.Cast<ushort>());
            }
        } else {
            arr = _data.GetForced<JsonArray>("fid");
            foreach (object item in arr)
            {
                freeIDs.Add(item.Cast<ushort>());
            }

            arr = _data.GetForced<JsonArray>("rem");
            foreach (object item in arr)
            {
                removed.Add(item.Cast<ushort>());
            }
        }

        #region generate defaults
        foreach (EntityDefault item in Defaults)
        {
            // A default is skipped when its own ID is in removed, or when it has a parent that is
            // not yet removed. A child whose parent was removed is therefore created here,
            // matching UpdateHiddens, which creates owned defaults when their parent is destroyed.
            if (removed.Contains(item.ID) || (item.Parent > 0 && !removed.Contains(item.Parent))) continue;
            EntityBase.Create(item.Entity, item.Position, item.ID, this);
        }
        #endregion

        #region in storage
        arr = _data.Get<JsonArray>("stlist", null);
        entitiesInStorage.Clear();
        if (arr != null) {
          foreach (var d in arr) {
            // Entries whose database lookup returns null are dropped, so unknown ids leave storage
            // on load.
            var id = d.Cast(-1);
            var data = EntityDatabase.instance[id];
            if (data != null) {
              entitiesInStorage.Add(data);
            }
          }
        }
        #endregion

        arr = _data.Get<JsonArray>("list", null);
        if (arr != null)
        {
            if (version < 3)
            {
                #region IDs balancing
                // For old saves, a saved entity whose unpacked ID is also in freeIDs has that ID
                // taken out of the list and an error logged; otherwise GetNextID could later hand
                // out an ID that a loaded entity already uses.
                foreach (JsonObject item in arr)
                {
                    ushort packedID = item.Get("eId", (ushort)0);
                    ushort id = EntityID.GetID(packedID);
                    int freeIdIndex = freeIDs.IndexOf(id);
                    if (freeIdIndex >= 0)
                    {
                        int sid = item.Get("sId", -1);
                        EntityData data = EntityDatabase.instance[sid];
                        if (data == null)
                        {
                            // If the data id is unknown, the name for the log comes from an entity
                            // that already exists with this packed ID.
                            EntityBase existing = GetEntityByID(packedID);
                            if (existing != null) data = existing.EntityData;
                        }
                        Debug.LogError("Fixing existing ID found in FreeIDs: " + id + " for entity " + (data != null ? data.name : "null"));
                        freeIDs.RemoveAt(freeIdIndex);
                    }
                }
                #endregion
            }

            foreach (JsonObject item in arr)
            {
                EntityBase.Create(item, this);
            }

            foreach (EntityBase item in entities)
            {
                // Runs only after every saved entity has been created, so each AfterDeserialize
                // call happens with the full loaded set in place.
                if (item.JSONData != null) item.AfterDeserialize(item.JSONData);
            }
        }

        ForceUpdate();
    }

    public override void BeforeDeserialize()
    {
        // The loop runs over a copy so it is not disturbed if Destroy removes entities from the
        // list; the list is cleared afterwards in any case.
        EntityBase[] cpy = entities.ToArray();
        foreach (var ent in cpy)
        {
            ent.Destroy(true, true);
        }
        entities.Clear();

        // Storage is not cleared here; Deserialize clears it when it reads "stlist".
        removed.Clear();
        freeIDs.Clear();

        entitiesToStart.Clear();
        entitiesToShow.Clear();
        entitiesToShowLast.Clear();

        Extensions.StopCoroutine(this, ref startRoutine);
        Extensions.StopCoroutine(this, ref showRoutine);
    }

    void OnDestroy()
    {
        // Reuses BeforeDeserialize to destroy entities, empty the queues and stop both routines.
        BeforeDeserialize();
    }

    public override void OnDeactivated()
    {
        // Only views are destroyed; the entities stay in the list with their data.
        foreach (var item in entities)
        {
            item.ViewObjectDestroy();
        }
    }

    public override void OnActivated()
    {
    }

    void OnDisable()
    { if (!Application.isPlaying) return; EntityBase.OnEntityDestroy -= UpdateHiddens; }

    /// <summary>
    /// Removing before adding keeps UpdateHiddens subscribed only once even if OnEnable runs
    /// repeatedly; outside play mode both handlers do nothing.
    /// </summary>
    void OnEnable()
    { if (!Application.isPlaying) return; EntityBase.OnEntityDestroy -= UpdateHiddens; EntityBase.OnEntityDestroy += UpdateHiddens; }

    void UpdateHiddens(EntityBase _entityBase, bool _isClearing)
    {
        // Destroys during a clear create no owned defaults.
        if (_isClearing) return;
        EntityDefault def = GetDefaults(_entityBase.ID);
        UpdateHiddens(def);
    }

    void UpdateHiddens(EntityDefault _def)
    {
        // Stops for IDs with no default or defaults with no Owns entries. Otherwise, each owned
        // default not in removed is created at its editor position with its own ID.
        if (_def == null || _def.Owns.CountSafe() == 0) return;
        foreach (ushort item in _def.Owns)
        {
            if (removed.Contains(item)) continue;
            EntityDefault childDef = GetDefaults(item);
            EntityBase.Create(childDef.Entity, childDef.Position, item, this);
        }
    }
    #endregion

    #region statics
    public static Vector3? GetDefaultPosition(ushort _id)
    {
        EntityDefault def = GetDefaults(_id);
        // Returns null rather than a zero vector when the ID has no default.
        return def == null ? (Vector3?)null : def.Position;
    }

    public static Transform GetOriginalParent(ushort _id)
    {
        EntityDefault def = GetDefaults(_id);
        return def == null ? null : def.HierarchyParent;
    }

    public static string GetSerializedJSON(ushort _id)
    {
        EntityDefault def = GetDefaults(_id);
        return def == null ? null : def.SerializedInfo;
    }

    public static EntityDefault GetDefaults(ushort _id)
    {
        // The table is built on the first lookup from the current player's defaults and then
        // reused by every instance. Dictionary.Add throws on a repeated key, so duplicate default
        // IDs fail on that first lookup.
        if (defaultsSearch == null)
        {
            var all = Defaults;
            defaultsSearch = new Dictionary<ushort, EntityDefault>(all.Length);
            for (int i = all.Length - 1; i >= 0; i--)
            {
                defaultsSearch.Add(all[i].ID, all[i]);
            }
        }

        EntityDefault val;
        if (defaultsSearch.TryGetValue(_id, out val))
        {
            return val;
        }

        return null;
    }
    #endregion
}
