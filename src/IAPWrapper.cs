using Mimenia.SDK;
using Mimenia.SDK.IAP;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;

// In-app purchases of bank bundles through the store's billing. Only a paid purchase credits the
// bundle's currency to the current player.
public static class IAPWrapper
{
	public static void Purchase(string tag)
	{
		VirtualGood good = BankBundles.getByTag(tag);
		if (good == null)
		{
			Debug.LogError("Unknown store product " + tag);
			return;
		}

		Billing.AppStore.Purchase(tag, _paid =>
		{
			if (!_paid)
			{
				Debug.Log("Purchase of " + tag + " was not paid");
				return;
			}
			if (Player.Current != null)
				Player.Current.Items.AddPurchase(good);
		});
	}
}
