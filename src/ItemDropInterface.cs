/*
 * Shows a popup for each dropped item, one at a time. Show queues the item and asks GUIManager to
 * open this window queued; Open displays the queue head's icon and refuses when the queue is
 * empty. The window closes after time seconds, on a click on it or on the camera's pre-click, and
 * OnClose runs drop, which plays resource particles for the head item, removes it and calls Show
 * again with isNew false so the next item follows.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemDropInterface : WindowBase, IPointerClickHandler {
    [SerializeField]
    private Image itemImage;
    
    public static ItemDropInterface instance;
    private List<Mimenia.SDK.Items.Item> queue = new List<Mimenia.SDK.Items.Item>();
    private Action drop;

    public float time = 3;

    public void Show(int id, int count, bool isNew = true) {
        if (isNew) {
            bool queued = false;
            // Items are deduplicated by id alone: Show(5, 10) then Show(5, 3) before the first
            // closes leaves a single item of 10.
            foreach (var item in queue) {
                if (item.id == id) {
                    queued = true;
                    break;
                }
            }
            if (!queued) {
                queue.Add(new Mimenia.SDK.Items.Item(id, count));
            }
        }
        drop = () => {
            if (queue.Count == 0) return;
            var previousCount = Player.Current.Items.ItemCount(queue[0].id);
            HUD.instance.SetupResourceParticles(queue[0].id, Vector3.zero, (int)queue[0].Count, previousCount);
            queue.Remove(queue[0]);
            if (queue.Count >= 1) {
                Show(queue[0].id, (int)queue[0].Count, false);
            }
        };
        GUIManager.Instance.OpenWindowQueued<ItemDropInterface>();
    }

    public override bool Open(Mimenia.SDK.Entities.EntityBase _entity) {
        if (queue.Count > 0) {
            itemImage.sprite = queue[0].Data.icon;
            return base.Open(_entity);
        }
            
        return false;
    }

    public override void OnOpen() {
        GUIVignette.Show();
        GameCamera.instance.preClick += OnPreClick;
        StartCoroutine(Wait());
    }
    public override void OnClose() {
        GUIVignette.Hide();
        GameCamera.instance.preClick -= OnPreClick;
        drop.Execute();
    }

    void OnPreClick() {
        // Stops the Wait timer so it cannot close the window a second time.
        StopAllCoroutines();
        Close();
    }

    protected override void Awake () {
        instance = this;
	}

    public void OnPointerClick(PointerEventData eventData) {
        Close();
    }

    public IEnumerator Wait() {
        yield return new WaitForSeconds(time);
        Close();
    }
}
