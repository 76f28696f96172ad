/*
 * Provides the shared item cell: an icon and a count label, plus shared colours. The overloads
 * fill the cell from an Item requirement, an id with preset text, or an id alone.
 */
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

public class ItemPrefab : GUIItem
{
    public static readonly Color GoodColor = new Color(150 / 255f, 219 / 255f, 0 / 255f);
    public static readonly Color BadColor = new Color(244 / 255f, 0 / 255f, 0 / 255f);
    public static readonly Color DarkOutlineColor = new Color(73 / 255f,31 / 255f, 10 / 255f);
    public static readonly Color LightOutlineColor = new Color(111 / 255f, 72 / 255f, 48 / 255f);

    [SerializeField]
    protected Text countText;
    [SerializeField]
    protected Image image;

    public virtual void Init(Item component)
    {
        image.sprite = ItemDatabase.instance[component.id].icon;
        var need = (int)component.Count;
        var count = Mimenia.SDK.Player.Current.Items.ItemCount(component.id);
        // Compares how many the player owns with how many are needed. Having 3 of 5 shows "3/5" in
        // BadColor, and having 5 of 5 shows it in GoodColor.
        if (count >= need)
        {
            countText.color = GoodColor;
        }
        else
        {
            countText.color = BadColor;
        }
        countText.text = count + "/" + need;
    }
    public virtual void Init(int id, string count)
    {
        var data = ItemDatabase.instance[id];
        // Only this overload tolerates an id missing from the database, leaving the icon empty.
        // The other overloads read .icon directly.
        image.sprite = data != null ? data.icon : null;
        countText.text = count;
    }
    public virtual void Init(int id)
    {
        image.sprite = ItemDatabase.instance[id].icon;
    }
    public void SetImage(Sprite _sprite)
    {
        image.sprite = _sprite;
    }
}
