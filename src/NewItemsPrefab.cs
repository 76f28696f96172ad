/*
 * Fills one reward cell in one of three ways. A new item or a new entity shows its icon with the
 * "new" badge and no count. Init(id, count) shows an entity icon with a count text such as "+3"
 * and no badge. All three set the id and item flag and turn the hint on.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewItemsPrefab : ClickableItemPrefab 
{
    [SerializeField] private Image newImage;
    public void InitItem(int id)
    {
        image.enabled = true;
        countText.enabled = false;
        newImage.enabled = true;
        image.sprite = ItemDatabase.instance[id].icon;
        myId = id;
        isItem = true;
        showHint = true;
    }
    
    public void InitEntity(int id)
    {
        image.enabled = true;
        countText.enabled = false;
        newImage.enabled = true;
        image.sprite = EntityDatabase.instance[id].icon;
        myId = id;
        isItem = false;
        showHint = true;
    }

    public void Init(int id, int count)
    {
        image.enabled = true;
        countText.enabled = true;
        newImage.enabled = false;
        image.sprite = EntityDatabase.instance[id].icon;
        countText.text = "+" + count;
        myId = id;
        isItem = false;
        showHint = true;
    }
}
