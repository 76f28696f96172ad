/*
 * An item hint built on the decoration hint. One Init shows an item's name, description and icon
 * with a show button; the other shows an entity's name and info text without that button. The show
 * button closes all windows and then points the player to a source of the item: a clicker
 * producer, the nearest producer object by type order, a shop entry, a quest giver, or finally a
 * spawned item. Clicking the hint closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Mimenia.SDK;
using Mimenia.SDK.Items;

using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Quests;
using Ext;
using Mimenia.SDK.Tools;
using System.Collections.Generic;
using Extensions = Ext.Extensions;

public class UIItemHInt : UIDecorHint, IPointerClickHandler
{
    #region UI
    [SerializeField]
    protected Text descriptionText;
    [SerializeField]
    protected Button ShowButton;
    [SerializeField]
    protected Image bg;
    #endregion

    static Predicate<EntityData> ckp;

    internal void Init(Item myItem)
    {
        // Returns without opening for a null item or one whose category value is at most the
        // combined Produceable and Unique value.
        if (myItem == null || myItem.Category <= (ItemCategory.Produceable | ItemCategory.Unique))
            return;

        Open();

        titleText.enabled = true;
        titleText.text = myItem.name.CapitalLocalize();
        string desc;
        Sprite icon;
        // The product description supplies both the text and the icon for the single row.
        myItem.Data.GetDecription(ItemDescription.Type.product, out desc, out icon);
        descriptionText.text = desc;
        descriptionText.enabled = true;
        bg.enabled = true;

        componentsItems.Clear(0);
        var item = (ShopItemDescriptionPrefab)componentsItems.getElement(0); item.Init(icon, string.Empty);

        ShowButton.gameObject.SetActive(true);
        // Listeners are cleared so the button shows only the item from the latest Init.
        ShowButton.onClick.RemoveAllListeners();
        ShowButton.onClick.AddListener(() =>
        {
            ShowItem(myItem);
        });  
    }

    internal void Init(EntityData entity)
    {
        if (entity == null)
            return;
        Open();
        titleText.enabled = true;
        titleText.text = entity.name.CapitalLocalize();
        // The info text comes from the localized key made of the entity name plus "_info".
        descriptionText.text = (entity.name+"_info").Localize();
        descriptionText.enabled = true;
        bg.enabled = true;
        componentsItems.Clear(0);

        ShowButton.gameObject.SetActive(false);
	}

    public override void OnOpen()
    {
        // Brings the hint to the front, places it at the mouse and sets the window's position from
        // the hint's local position, then runs the decoration hint's OnOpen.
        transform.SetAsLastSibling();
        SetPosition();
        transform.position = hintTransform.localPosition;
        GameCamera.Allow(this, GameCamera.Restrictions.None, null, gameObject);

        base.OnOpen();
    }
   
    void ShowItem(Item item)
    {
		// Every window and this hint are closed before the search, so each path below ends with
		// the UI closed.
		GUIManager.Instance.CloseAllWindows(false);
        Close();

        List<Mimenia.SDK.Extensions.Producer> producers = item.GetProducers(Mimenia.SDK.Extensions.ProducerType.Everything);

        List<GameObject> objects = new List<GameObject>();

        if (producers.Count > 0)
        {
            foreach (Mimenia.SDK.Extensions.Producer producer in producers)
            {
                // A clicker producer with no object falls back to the clicker manager: the first
                // prefab group whose index is among the item's producer indexes gets its appear
                // timer started, and the search ends.
                if (producer.Type == Mimenia.SDK.Extensions.ProducerType.Clicker)
                {

                    if (producer.Object != null)
                        objects.Add(producer.Object);
                    else
                    {
                        int[] indexes = ClickerManager.Instance.GetProducer(item.id);
                        if (indexes.Length > 0)
                        {

                            ClickerManager.PrefabGroup clicker = ClickerManager.Instance.temps.Find(x => indexes.Contains(x.Index));

                            ClickerManager.Instance.StartCoroutine(ClickerManager.Instance.ShowAppearTimer(clicker));
                            return;
                        }
                    }
                }
            }


            // Objects are tried in a fixed order: clicker objects, clickable entities, Camelcade,
            // WizardStore, then NPC. The first type with any object wins, and the camera moves to
            // the nearest one.
            if (objects.Count > 0)
            {
                GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(objects).transform, null, true);
                return;
            }

            foreach (Mimenia.SDK.Extensions.Producer producer in producers)
            {
                // Entity producers count only when their map object is clickable.
                if (producer.Entity != null && producer.Entity.GetData<ComponentMapObjectData>().IsClickable && producer.Type == Mimenia.SDK.Extensions.ProducerType.Entity)
                    objects.Add(producer.Object);
            }

            if (objects.Count > 0)
            {
                GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(objects).transform, null, true);
                return;
            }

            foreach (Mimenia.SDK.Extensions.Producer producer in producers)
            {
                if (producer.Type == Mimenia.SDK.Extensions.ProducerType.Camelcade)
                    objects.Add(producer.Object);
            }

            if (objects.Count > 0)
            {
                GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(objects).transform, null, true);
                return;
            }

            foreach (Mimenia.SDK.Extensions.Producer producer in producers)
            {
                if (producer.Type == Mimenia.SDK.Extensions.ProducerType.WizardStore)
                    objects.Add(producer.Object);
            }

            if (objects.Count > 0)
            {
                GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(objects).transform, null, true);
                return;
            }
            foreach (Mimenia.SDK.Extensions.Producer producer in producers)
            {
                if (producer.Type == Mimenia.SDK.Extensions.ProducerType.NPC)
                    objects.Add(producer.Object);
            }
            // If even the NPC producers give nothing, the method ends without moving the camera.
            if (objects.Count > 0)
            {
                GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(objects).transform, null, true);
                return;
            }

        }
        else
        {
            // With no producers, a clicker registered for the item is tried first, as above.
            int[] indexes = ClickerManager.Instance.GetProducer(item.id);
            if (indexes.Length > 0)
            {

                ClickerManager.PrefabGroup clicker = ClickerManager.Instance.temps.Find(x => indexes.Contains(x.Index));

                ClickerManager.Instance.StartCoroutine(ClickerManager.Instance.ShowAppearTimer(clicker));
                return;
            }

            

            List<EntityData> producerTypes = item.GetProducerTypes();
            if (producerTypes.Count > 0)
            {
                // Opens the shop on the first producer type the player's level allows, or else on
                // the first type; types needing levels 5 and 3 at level 4 pick the second.
                ShopWindow.Show(producerTypes.Find(x => x.GetMinLevel() <= Player.Current.level) ?? producerTypes[0]);
            }
            else  if (item == null || item.Category != ItemCategory.Unique || Player.Current.Items.ItemCount(item.id) > 0)
                return;
            else
            {
                // Reached only for a unique item the player does not own. The item named unicorn
                // is shown through the unicorn entity if one exists, and the search ends either
                // way.
                if (item.name == "unicorn")
                {
                    EntityUnicorn unicorn = Player.Active.Entities.GetEntity<EntityUnicorn>();
                    if (unicorn != null)
                        GameCamera.instance.ShowObject(unicorn.ViewObjectCreate().Transform, null, true);
                    return;
                }

                foreach (TaskData data in TaskDatabase.instance.entries)
                    foreach (PremadeQuest quest in data.PremadeQuests)
                    {
                        // Completed quests are skipped; the first citizen whose generators contain
                        // the task data of a quest rewarding this item gets the camera.
                        if (Player.Current.CitizenQuests.IsComplete(quest))
                            continue;
                        if (quest.rewards.Contains(t => t.itemID == item.id))
                        {
                            List<EntityBase> citizens = Player.Current.Entities.GetEntities(EntityCategory.Group);
                            foreach (EntityBase citizen in citizens)
                                if (((EntityCitizen)citizen).Generators.Contains(data))
                                {
                                    GameCamera.instance.ShowObject(citizen.ViewObjectTransform, null, true);
                                    return;
                                }
                        }
                    }

                // When no source is found, the item is spawned at a random point inside a random
                // unlocked area and the camera moves to it.
                Debug.LogError("Spawned " + item.name + " since player can't recieve it anymore.");
                // не могут ничего дропнуть
                // нет задания с наградой на предмет 
                // город не купил 
                // спавним предмет

                ItemObject itemObject = ItemObject.Create(item, AreaManager.instance.AreasUnlocked.GetRandom().ZoneBorder.GetRandomPoint());


                GameCamera.instance.ShowObject(itemObject.transform, null, true);
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        descriptionText.enabled = false;
        ShowButton.gameObject.SetActive(false);
        bg.enabled = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Close();
    }
}
