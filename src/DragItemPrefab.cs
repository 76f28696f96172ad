/*
 * Runs a draggable item slot. It dims items that are unavailable, lifts the item image out of its
 * slot while the pointer drags it, and puts it back when the drag ends. It also shows a hint
 * window on a plain tap. OnPointerDown stores the canvas that OnDrag needs, so a press must come
 * before any drag. OnBeginDrag sets IsDrag, and OnPointerUp uses that flag to decide whether the
 * press was a tap. The two Init overloads and InitGarbage fill the same fields. The only
 * differences are how they handle the level label, the count label and the hint flag.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragItemPrefab : ClickableItemPrefab, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    [SerializeField]
    private Image bg;
    [SerializeField]
    protected Transform myTransform;
    [SerializeField]
    protected Transform dragParentTransform;

    [SerializeField]
    protected Text needLevelText;

    /// <summary>
    /// Set by Init and InitGarbage. ShowHint reads it to choose between the recipe hint and the
    /// plain item hint.
    /// </summary>
    protected EntityCategory category;

    private ItemCraftData receipe;

    /// <summary>
    /// Gates the three drag handlers: while false, the image stays in its slot and no drag events
    /// are raised.
    /// </summary>
    protected bool Active = true;

    [SerializeField]
    protected Animator sowItemAnim;
    [SerializeField]
    protected Animator sowItemDragAnim;

    protected Canvas myCanvas;
    public bool IsDrag { get; set; }

    protected void Awake()
    {
        // With no drag parent assigned, the dragged image is lifted to the slot's own parent so it
        // can move beyond the slot's bounds.
        if (dragParentTransform == null)
        {
            dragParentTransform = myTransform.parent;
        }
    }

    public void ActiveBG(bool active)
    {
        // Both the background and the count label's container change only when a background
        // exists. With no background, this method changes nothing at all.
        if (bg != null)
        {
            bg.enabled = active;
            if (countText != null)
            {
                countText.transform.parent.gameObject.SetActive(active);
            }
        }
    }
    public void SetActive(bool _isActive)
    {
        Active = _isActive;
        Discolor(_isActive);
    }

    public override void Init(int id, int count, int need, bool _showHint = false)
    {
        // Init restores the active state and returns the image to its slot before the base class
        // fills in id and counts. This clears any state left over from an earlier use of the slot.
        Active = true;
        SetStartPosition();
        base.Init(id, count, need, _showHint);
    }
    protected void Discolor(bool active)
    {
        // Inactive items use the grayscale material. The background, where the slot has one, copies
        // the image's material so both always match.
        image.material = active ? null : Materials.Get(MaterialType.Grayscale);
        if (bg != null)
        {
            bg.material = image.material;
        }
    }
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (!Active) return;
        IsDrag = true;
        // Reparenting with worldPositionStays true keeps the image where it was on screen. Moving
        // it to the last sibling draws it above the other slots.
        image.transform.SetParent(dragParentTransform, true);
        image.transform.SetAsLastSibling();
        if (sowItemAnim != null)
        {
            sowItemAnim.CrossFade("Play", 0f);
        }
        if (sowItemDragAnim != null)
        {
            sowItemDragAnim.CrossFade("Play", 0f);
        }
        if (UIEventManager.onReciepeDragStart != null)
        {
            UIEventManager.onReciepeDragStart.Invoke(myId);
        }
    }
    public virtual void OnDrag(PointerEventData eventData)
    {
        if (!Active) return;
        image.transform.SetAsLastSibling();
        Vector2 position;
        // Reads the mouse position rather than eventData, converts it into the canvas's local
        // space, and then turns it back into a world point. This keeps the image under the cursor
        // for any canvas camera. myCanvas is null until OnPointerDown has run.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(myCanvas.transform as RectTransform, Input.mousePosition, myCanvas.worldCamera, out position);
        image.transform.position = myCanvas.transform.TransformPoint(position);
    }
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (!Active) return;
        // The image is reparented back under the slot and snapped to its centre, so the next drag
        // starts from the resting position.
        image.transform.SetParent(myTransform, true);
        image.transform.localPosition = Vector3.zero;
        image.transform.SetAsLastSibling();
        MinIcon();
        if (sowItemAnim != null)
        {
            sowItemAnim.CrossFade("Stop", 0f);
        }
        if (sowItemDragAnim != null)
        {
            sowItemDragAnim.CrossFade("Stop", 0f);
        }
        if (UIEventManager.onReciepeDragEnd != null)
        {
            UIEventManager.onReciepeDragEnd.Invoke(ItemId);
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        MaximazeIcon();
        myCanvas = UIMainInterface.MainInterface.myCanvas;
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        // A press that became a drag has IsDrag set, so it shows no hint. Clearing the flag here
        // makes the next press count as a tap unless it drags again.
        if (!IsDrag)
        {
            ShowHint();
        }
        IsDrag = false;
    }
    void OnEnable()
    {
        SetStartPosition();
        StartCoroutine(AnimDelay());
    }
    System.Collections.IEnumerator AnimDelay()
    {
        if (sowItemAnim != null)
        {
            // Freezes both animators for one frame plus a delay based on index. This staggers the
            // animation start across slots.
            sowItemAnim.speed = 0f;
        }
        if (sowItemDragAnim != null)
        {
            sowItemDragAnim.speed = 0f;
        }
        yield return null;
        // The delay is 0.12·i − 0.01·i². For index 3 that is 0.36 − 0.09 = 0.27 s. The delay peaks
        // at 0.36 s at index 6 and falls back to 0 at index 12.
        float waitTime = 0.12f * index - 0.02f * index * index / 2f;
        yield return new WaitForSeconds(waitTime);
        if (sowItemAnim != null)
        {
            sowItemAnim.speed = 1f;
        }
        if (sowItemDragAnim != null)
        {
            sowItemDragAnim.speed = 1f;
        }
    }
    private void SetStartPosition()
    {
        image.transform.SetParent(myTransform, true);
        // Keeps the image at child position 1 under the slot, which fixes its draw order among the
        // slot's children.
        image.transform.SetSiblingIndex(1);
        IsDrag = false;
        ActiveBG(true);
        MinIcon();
        image.transform.localPosition = Vector3.zero;
        image.transform.rotation = Quaternion.identity;
    }

    public void Init(Sprite basket, EntityCategory category, ItemCraftData receipe = null, bool _active = true, int itemId = -1, bool _showHint = false)
    {
        if (sowItemAnim != null)
        {
            sowItemAnim.CrossFade("Stop", 0f);
        }
        if (sowItemDragAnim != null)
        {
            sowItemDragAnim.CrossFade("Stop", 0f);
        }
        myId = itemId;
        Discolor(_active);
        // The level label is shown only for an inactive entry with a real id. It shows the
        // recipe's level when a recipe is passed, otherwise the database level. For example, an
        // item with database level 5, no recipe and _active false shows "5".
        needLevelText.gameObject.SetActive(false);
        if (itemId != -1)
        {
            needLevelText.text = (receipe != null ? receipe.Level : ItemDatabase.instance[itemId].Level).ToString();
            needLevelText.gameObject.SetActive(!_active);
        }
        image.transform.localPosition = Vector3.zero;
        // A null sprite keeps whatever sprite the image already had.
        image.sprite = basket ?? image.sprite;
        this.category = category;
        this.receipe = receipe;

        Active = _active;
        countText.transform.parent.gameObject.SetActive(false);
        showHint = _showHint;
    }
    public void InitGarbage(Sprite basket, EntityCategory category, int itemCount, ItemCraftData receipe = null, bool _active = true, int itemId = -1)
    {
        if (sowItemAnim != null)
        {
            sowItemAnim.CrossFade("Stop", 0f);
        }
        if (sowItemDragAnim != null)
        {
            sowItemDragAnim.CrossFade("Stop", 0f);
        }
        myId = itemId;
        Discolor(_active);
        needLevelText.gameObject.SetActive(false);
        image.transform.localPosition = Vector3.zero;
        image.sprite = basket ?? image.sprite;
        this.category = category;
        this.receipe = receipe;

        Active = _active;
        // Unlike Init, this overload always shows the count label with itemCount. It never shows
        // the level label and always enables the hint.
        countText.transform.parent.gameObject.SetActive(true);
        countText.text = itemCount.ToString();
        showHint = true;
    }

    protected override void ShowHint()
    {
        if (showHint)
        {
            if (isItem)
            {
                // Items in the SpechialFactory category open the recipe hint using the stored
                // recipe. Other items open the item hint for a zero-count Item. Anything that is
                // not an item looks up myId in the entity database instead.
                if (category == EntityCategory.SpechialFactory)
                {
                    GUIManager.Instance.GetWindow<UIReceipeHint>().Init(receipe);
                }
                else
                {
                    GUIManager.Instance.GetWindow<UIItemHInt>().Init(new Mimenia.SDK.Items.Item(myId, 0));
                }
            }
            else
            {
                GUIManager.Instance.GetWindow<UIItemHInt>().Init(EntityDatabase.instance[myId]);
            }
        }
    }
}
