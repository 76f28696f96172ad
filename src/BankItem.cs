/*
 * Shows one purchasable bank bundle. Init fills the type icon, badge, price and amount labels and
 * swaps in a fresh copy of the item prefab, and OnClick passes the stored good to Bank.Buy.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.IAP;

public class BankItem : GUIItem
{

	[SerializeField]
	Image typeImage;
	[SerializeField]
	Transform itemPlace;
	[SerializeField]
	Image bedgeImage;
	[SerializeField]
	Text countText;
	[SerializeField]
	Text priceText;

	int id;
	VirtualGood good;
	GameObject imageGO;

	public void Init (int id, VirtualGood _good,Sprite typeSprite, GameObject itemPrefab, Sprite badge, string price, int amount)
    {
		good = _good;
		typeImage.sprite = typeSprite;
        // A reused element may be initialised again, so the previous prefab copy is destroyed
        // before a new one is spawned.
        if(imageGO != null)
        {
            Destroy(imageGO);
        }
		imageGO = Instantiate(itemPrefab, itemPlace);
		imageGO.transform.localPosition = Vector3.zero;

		bedgeImage.enabled = badge != null;
		bedgeImage.sprite = badge;
		priceText.text = price;
		countText.text = amount.ToString();
	}

    public void OnClick() 
    {
        Bank.Buy(good);
    }

}
