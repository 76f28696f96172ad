/*
 * Serializable shop categories, each with entity categories and subcategories that list entity
 * ids, plus a widget that shows a subcategory icon with next and previous buttons.
 */
using System;
using Mimenia.SDK;
using UnityEngine;
using Mimenia.SDK.Entities;
using UnityEngine.UI;

[Serializable]
public class ShopSubCategory
{
    public string name;
    public Sprite icon;
    [Id(typeof(EntityDatabase))] public int[] entetys;
}

[Serializable]
public class ShopCategory
{
    [HideInInspector] public string name;
    public Sprite icon;
    public EntityCategory[] Category;
    public ShopSubCategory[] SubCategories;
}

public class ShopSubCategoryItem : MonoBehaviour
{
    [SerializeField] Button next;
    [SerializeField] Button prev;
    [SerializeField] Image image;
    [SerializeField] Image mask;

    public Button Next { get { return next; } }
    public Button Prev { get { return prev; } }
    /// <summary>
    /// Listeners are added on enable and all removed on disable, so re-enabling never stacks them;
    /// Init only swaps the stored callbacks.
    /// </summary>
    void OnEnable()
    {
        next.onClick.AddListener(OnClickNext);
        prev.onClick.AddListener(OnClickPrev);
    }

    void OnDisable()
    {
        next.onClick.RemoveAllListeners();
        prev.onClick.RemoveAllListeners();
    }

    Action onClickNext;
    Action onClickPrev;

    /// <summary>
    /// Does nothing until Init has supplied a callback.
    /// </summary>
    void OnClickPrev()
    {
        if (onClickPrev != null)
            onClickPrev();
    }

    void OnClickNext()
    {
        if (onClickNext != null)
            onClickNext();
    }

    public void Init(Sprite Icon, Action nextClick, Action prevClick)
    {
        image.sprite = Icon;
        onClickNext = nextClick;
        onClickPrev = prevClick;
    }


    /// <summary>
    /// True shows the item and its mask, false hides them.
    /// </summary>
    public void ElementsActive(bool active)
    {
        gameObject.SetActive(active);
        mask.gameObject.SetActive(active);
    }
}
