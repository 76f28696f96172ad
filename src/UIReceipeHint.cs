/*
 * A recipe hint placed beside the mouse that shows the crafted item's name, craft time, one row
 * per component and the player's current count of the item. Clicking it closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SBG.Shared;
using Ext;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tools;
using Extensions = Mimenia.SDK.Extensions;


public class UIReceipeHint : WindowBase, IPointerClickHandler
{
    [SerializeField]
    protected Text titleText;
    [SerializeField]
    protected RectTransform hintTransform;
    [SerializeField]
    Transform hintBG;

    [SerializeField]
    protected GUIList componentsItems;
    [SerializeField]
    protected Text countText;
    [SerializeField]
    protected Text timeText;

    public override void OnClose()
    {
        base.OnClose();
    }

    private Canvas _myCanvas;

    /// <summary>
    /// Caches the main canvas that SetPosition converts the mouse position with.
    /// </summary>
    protected override void Awake()
    {
        _myCanvas = UIMainInterface.MainInterface.myCanvas;
        base.Awake();
    }



    public void SetPosition()
    {
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_myCanvas.transform as RectTransform, Input.mousePosition, _myCanvas.worldCamera, out pos);

        pos = _myCanvas.transform.TransformPoint(pos);

        float width = hintBG.GetComponent<RectTransform>().rect.width;
        // Within the background width plus 40 of the left edge, a pivot of -0.25 places the hint
        // right of the mouse; otherwise 1.25 places it left.
        if (Input.mousePosition.x < width + 40f)
            hintTransform.pivot = new Vector2(-0.25f, 0.5f);
        else
            hintTransform.pivot = new Vector2(1.25f, 0.5f);

        hintTransform.transform.localPosition = pos;

    }

    internal void Init(Mimenia.SDK.ItemCraftData receipe)
    {
        // A null recipe leaves the window closed.
        if (receipe == null)
            return;

        Open();

        titleText.enabled = true;
        titleText.text = receipe.Item.name.CapitalLocalize();
        timeText.text = Clocks.SecToTime(receipe.Time);

        componentsItems.Clear(0);

        // Components fill rows from index 0 in recipe order.
        int j = 0;
        foreach (Item component in receipe.Components)
        {
            ((ItemPrefab)componentsItems.getElement(j++)).Init(component);
        }

        // The count is how many of the crafted item the player holds, not how many of its
        // components.
        countText.text = Player.Current.Items.ItemCount(receipe.Item.id).ToString();
    }

    public override void OnOpen()
    {
        transform.SetAsLastSibling();
        SetPosition();
        // After SetPosition, the window's position is set from the hint's local position.
        transform.position = hintTransform.localPosition;

        base.OnOpen();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Close();
    }
}
