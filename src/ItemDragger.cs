/*
 * Icon that follows the mouse while an item is dragged. Awake reparents it under the goods window
 * and takes the main interface canvas. Init shows the item's icon at the cursor and starts a
 * coroutine that moves it each frame until the left button is released. OnPointerUp then hides it
 * and passes the event to OnDragEnd.
 */
using System;
using System.Collections;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemDragger : MonoBehaviour
{
  public Item Item { get; set; }
  
  protected Canvas myCanvas;

  protected void Awake()
  {
    this.transform.SetParent(GUIManager.Instance.GetWindow<UILoadGoods>().transform);
    this.myCanvas = UIMainInterface.MainInterface.myCanvas;
  }

  public bool IsDrag { get; set; }

  public Action<PointerEventData> OnDragEnd;

  public void Init(int itemId, PointerEventData pointerEventData)
  {
    this.gameObject.SetActive(true);
    Vector3 worldPoint;
    // Places the icon at the cursor right away, before the coroutine's first frame.
    RectTransformUtility.ScreenPointToWorldPointInRectangle(this.myCanvas.transform as RectTransform, Input.mousePosition, this.myCanvas.worldCamera, out worldPoint);
    this.transform.position = worldPoint;
    this.Item = new Item(itemId, 1);
    Image icon = this.gameObject.GetComponent<Image>();
    icon.sprite = this.Item.Data.icon;
    icon.transform.localScale = Vector3.one;
    this.IsDrag = true;
    this.StartCoroutine(this.OnDrag(pointerEventData));
  }

  public virtual IEnumerator OnDrag(PointerEventData eventData)
  {
    while (IsDrag)
    {
      yield return null;
      // Moving to the last sibling each frame keeps the icon drawn above the window's other
      // children.
      transform.SetAsLastSibling();
      Vector2 pos;
      RectTransformUtility.ScreenPointToLocalPointInRectangle(myCanvas.transform as RectTransform,
                                                              Input.mousePosition, myCanvas.worldCamera, out pos);
      transform.position = myCanvas.transform.TransformPoint(pos);
      if (!Input.GetMouseButton(0))
        OnPointerUp(eventData);
    }
  }

  public void OnPointerUp(PointerEventData eventData)
  {
    // The guard makes release handling run only once per drag.
    if (!this.IsDrag)
      return;
    this.IsDrag = false;
    this.gameObject.SetActive(false);
    if (this.OnDragEnd == null)
      return;
    this.OnDragEnd(eventData);
  }
}
