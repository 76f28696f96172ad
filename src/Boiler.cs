/*
 * Runs a crafting boiler whose slots are filled with paid-for items and turned into one randomly
 * weighted result. Awake allocates the slots, registers save and load callbacks under "boiler",
 * and binds to the boiler entity when the player loads or a matching entity is created; binding
 * hooks the window's item placement and the entity's job queue animations. Placing an item pays
 * for it and then fills a slot; TryStartBoiler, once every slot is filled, picks a result from
 * weights summed over the loaded ingredients, queues it as a job and empties the slots.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;


public class Boiler : MonoBehaviour {
    [SerializeField, Tooltip("Время работы котла")]
    private int time = 60;

    [Tooltip("Ингридиенты")]
    public Ingridient[] Ingridients;
    
    [Tooltip("Айтемы результаты")]
    [SerializeField]
    private Item[] Results;
    
    [Tooltip("Количество ингридиентных слотов"),HideInInspector]
    public int BoilerIngridientsCount = 3;

    private Animator animator;

    /// <summary>
    /// Set in Awake, so the last boiler to wake is the one other code reaches.
    /// </summary>
    public static Boiler Instance;
    public Action<int> OnItemAdded;
    public Action OnItemDeleted;

    public Item[] BoilerLoadedItems {
        get;
        private set;

    }

    protected void Awake() {
        Instance = this;
        // Sized once from BoilerIngridientsCount; OnDeserialize, AddItem and DeleteItem all index
        // into it by slot number.
        BoilerLoadedItems = new Item[BoilerIngridientsCount];
        PlayerData.SerializationSubscribe<JsonObject>(
            "boiler", OnSerialize, OnDeserialize);
        Mimenia.SDK.Player.OnAfterLoaded += Player_OnAfterLoaded;
        EntityBase.OnEntityCreate += EntityBuilder_OnEntityCreate;
    }

    private void EntityBuilder_OnEntityCreate(EntityBase entity) {
        var name = entity.name;
        // Case-insensitive substring match, so any created entity whose name contains boiler
        // rebinds this component.
        if (name.ToLower().Contains("boiler")) {
            ResetBoiler(entity);
        }
    }

    private void ResetBoiler(EntityBase entity) {
        
        BoilerEntityBase = entity;
        // The animation handlers are added on every bind without removal, so rebinding stacks them.
        BoilerJobQueueData = entity.GetData<ComponentJobQueueData>();

        var uiWindow = GUIManager.Instance.GetWindow<UIBoiler>();
        // Removing before adding keeps a single OnItemPlaced subscription across repeated binds.
        uiWindow.OnItemPlaced -= OnItemPlaced; uiWindow.OnItemPlaced += OnItemPlaced;

        if (animator != null) {
            BoilerJobQueueData.OnProduceBegin += delegate (ComponentJobQueueData _data, EntityJob _job) {
                animator.CrossFade("start", 0);
            };

            BoilerJobQueueData.OnProduceFinish += delegate (ComponentJobQueueData _data, EntityJob _job) {
                // The end animation plays only when no further job remains after the one that
                // finished.
                if (!_data.GotJob())
                    animator.CrossFade("end", 0);
            };
        }
    }

    private void Player_OnAfterLoaded(Mimenia.SDK.Player _player, bool _isFirstLoad) {
        var entity = Mimenia.SDK.Player.Current.Entities.GetEntity("boiler");
        if (entity == null) {
            return;
        }
        ResetBoiler(entity);
    }

    private void OnDeserialize(Mimenia.SDK.Player _player, JsonObject _data) {
        var items = JSONHelper.Get(_data, "items", (JsonArray)null);
        int i = 0;

        // A save without an items array leaves every slot empty.
        if (items == null) return;
        foreach (JsonObject ingridient in items) {
            // Empty slots are not saved, so i moves on to the slot number in the key "lid" + slot.
            while (!ingridient.ContainsKey("lid" + i)) i++;
            var ingridientId = JSONHelper.Get(ingridient, "lid" + i, 0);
            // Example: entries keyed lid0 and lid2 fill slots 0 and 2 and leave slot 1 empty; each
            // slot gets a single unit.
            BoilerLoadedItems[i] = new Item(ingridientId, 1);
            i++;
        }
    }

    private JsonObject OnSerialize(Mimenia.SDK.Player _player) {
        var json = new JsonObject();
        var items = new JsonArray();

        int i = 0;
        foreach (var ingridient in BoilerLoadedItems) {
            if (ingridient != null) {
                var ingridientObject = new JsonObject();
                // Keys carry the slot index, so slots [X, null, Y] save as [{lid0: X.id}, {lid2:
                // Y.id}], the shape OnDeserialize reads back.
                ingridientObject.Add("lid" + i, ingridient.id);
                items.Add(ingridientObject);
            }
            i += 1;
        }

        json.Add("items", items);

        return json;
    }

    public EntityBase BoilerEntityBase {
        get;
        private set;
    }
    public ComponentJobQueueData BoilerJobQueueData {
        get;
        private set;
    }

    public bool TryStartBoiler() {
        // Returns false with no side effects unless every slot holds an item with a nonzero count.
        if (!CheckFull()) {
            return false;
        }

        var result = GetResult();

        // GetResult returns null when the pick matches no Results entry, for example when Results
        // is empty.
        if (result == null) return false;

        BoilerJobQueueData.AddJob(time, result.id, result.Count.count);
        // Slots are cleared only after the job is queued; the consumed items are not given back.
        BoilerLoadedItems = new Item[3];

        return true;
    }

    /// <summary>
    /// Each Results id starts at weight 0, and each loaded ingredient adds its ResultWeights only
    /// to ids already present, so weights for items outside Results are ignored; duplicate ids in
    /// Results make Dictionary.Add throw.
    /// </summary>
    private Item GetResult() {

        var weights = new Dictionary<int, float>();

        foreach (var result in Results) {
            weights.Add(result.id, 0);
        }

        foreach (var loadedItem in BoilerLoadedItems) {
            Ingridient ingridient = null;
            // If several Ingridients share an item id, the last one in the array wins; loaded
            // items with no entry add nothing.
            foreach (var candidate in Ingridients) {
                if (candidate.IngridientItem.id == loadedItem.id) {
                    ingridient = candidate;
                }
            }
            if (ingridient != null) {
                foreach (var result in ingridient.ResultWeights) {
                    if (weights.ContainsKey(result.Item.id)) {
                        weights[result.Item.id] += result.Weight;
                    }
                }
            }
        }

        float totalWeight = 0;

        foreach (var entry in weights) {
            totalWeight += entry.Value;
        }

        var random = UnityEngine.Random.Range(0f, totalWeight);

        var current = 0f;
        int resultId = -1;
        // Roulette pick: with weights A 2 and B 1 in enumeration order, total 3, a roll of 2.5
        // passes A at 2 and lands on B at 3; if all weights are 0 the roll is 0 and the first
        // entry matches.
        foreach (var entry in weights) {
            current += entry.Value;
            if (random <= current) {
                resultId = entry.Key;
                break;
            }
        }

        foreach (var item in Results) {
            if (item.id == resultId) {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Waits one frame before zooming, so it must be run as a coroutine.
    /// </summary>
    public IEnumerator ZoomBoiler() {
        yield return null;
        GameCamera.instance.Zoom(GameCamera.ZoomLevel.Level1);
    }

    private void OnItemPlaced(Item item, int slotNumber) {
        // AddItem and opening the boiler window run in the callback handed to Payment.Pay, not
        // immediately.
        Payment.Pay(item, StatisticTag.TIME, delegate {
            AddItem(item, slotNumber);
            if (!GUIManager.Instance.GetWindow<UIBoiler>().IsOpened) {
                GUIManager.Instance.GetWindow<UIBoiler>().Open();
            }
        }, null, gameObject);
    }

    private void AddItem(Item item, int slotNumber) {
        BoilerLoadedItems[slotNumber] = item;
        if (OnItemAdded != null) OnItemAdded(slotNumber);

        if (CheckFull()) {
        }
            
    }

    public void DeleteItem(int index) {
        // The item leaves the slot only if adding it back to the player's items returns true;
        // OnItemDeleted fires either way.
        if (BoilerLoadedItems[index] != null)
            if (Player.Current.Items.AddItem(BoilerLoadedItems[index], gameObject, StatisticTag.TIME, ProcessMethod.Instant, DisplayType.Normal))
                BoilerLoadedItems[index] = null;
        if (OnItemDeleted != null) OnItemDeleted();
    }

    private bool CheckFull() {
        foreach (var item in BoilerLoadedItems) {
            if (item == null || item.Count == 0) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Unhooks OnItemPlaced from the boiler window.
    /// </summary>
    protected void Destroy() {
        var uiWindow = GUIManager.Instance.GetWindow<UIBoiler>();
        uiWindow.OnItemPlaced -= OnItemPlaced;
    }
}

[Serializable]
public class Ingridient {
    [Tooltip("Список ингридиентов")]
    public Item IngridientItem;

    [Tooltip("Величина, на которую увеличится весовой коэффициент результата")]
    public ItemWeight[] ResultWeights;
}

[Serializable]
public class ItemWeight {
    [Tooltip("Продукт")]
    public Item Item;
    [Tooltip("Вес")]
    public float Weight;
}
