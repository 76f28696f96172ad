/*
 * A hint window placed beside the mouse that shows a decoration's coin bonus as one icon row with
 * a percentage. While it is open, the game camera is allowed with no restrictions, and it is
 * released again on close.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;



public class UIDecorHint : WindowBase
{
    [SerializeField]
    protected Text titleText;
    [SerializeField]
    protected RectTransform hintTransform;
    [SerializeField]
    Transform hintBG;

    [SerializeField]
    protected GUIList componentsItems;

    public override void OnOpen()
    {
        SetPosition();
        GameCamera.Allow(this, GameCamera.Restrictions.None, null, gameObject);
    }

    public override bool Open(Mimenia.SDK.Entities.EntityBase _entity)
    {
        if (Open())
        {
            Init(_entity);
            return true;
        }
        return false;
    }

    public override void OnClose()
    {
        GameCamera.Disallow(this);
        base.OnClose();
    }

    void Init(Mimenia.SDK.Entities.EntityBase _entity)
    {
        var decoration = (EntityDecoration)_entity;

        var bonus = decoration.CoinBonus;
        var icon = Icons.coinIcon;
        // The bonus is a fraction, so 0.15 becomes 15.
        var percent = Mathf.RoundToInt(bonus * 100);

        titleText.enabled = false;
        componentsItems.Clear(0);
        var item = (ShopItemDescriptionPrefab)componentsItems.getElement(0); item.Init(icon, percent);

    }

    private Canvas _myCanvas;

    /// <summary>
    /// Caches the main interface canvas, which SetPosition needs to convert the mouse position.
    /// </summary>
    protected override void Awake()
    {
        _myCanvas = UIMainInterface.MainInterface.myCanvas;
        base.Awake();
    }



    public void SetPosition()
    {
        Vector2 pos;
        // Converts the mouse position to a point local to the canvas, then to a world point.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_myCanvas.transform as RectTransform, Input.mousePosition, _myCanvas.worldCamera, out pos);

        pos = _myCanvas.transform.TransformPoint(pos);

        float width = hintBG.GetComponent<RectTransform>().rect.width;
        // When the mouse x is less than the background width plus 40, a pivot of -0.25 puts the
        // hint to the right of the point; otherwise a pivot of 1.25 puts it to the left.
        if (Input.mousePosition.x < width + 40f)
            hintTransform.pivot = new Vector2(-0.25f, 0.5f);
        else
            hintTransform.pivot = new Vector2(1.25f, 0.5f);

        // pos is a world point now; the hint keeps its own depth.
        hintTransform.transform.position = new Vector3(pos.x, pos.y, hintTransform.transform.position.z);

    }
}
