/*
 * Bank window listing coin or gem bundles under two tabs. ShowCoin or ShowGem records a statistic
 * tag, activates the window through the static instance set in Awake, fills the chosen tab and
 * opens it. Filling a tab filters BankBundles.list by page name and starts a coroutine that
 * initialises one BankItem per bundle, staggered so the whole list fills in about one window
 * animation time.
 */
using Mimenia.SDK.GUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.IAP;
using Mimenia.SDK.Plugins;

public class UIBank : WindowBase
{
	[SerializeField]
	Button closeButton;
	[SerializeField]
	Button coinTabButton;
	[SerializeField]
	Button gemTabButton;
	[SerializeField]
	GUIList items;
	[SerializeField]
	Sprite[] typeSprite;
	[SerializeField]
	Text titleText;
	[SerializeField]
	GameObject[] coinImageSprites;
	[SerializeField]
	GameObject[] gemImageSprites;
	[SerializeField]
	Sprite[] badges;

	const string coinLocaleKey = "buy_coin";
	const string gemLocaleKey = "buy_gem";

	/// <summary>
	/// Assigned in Awake; the static Show methods go through it, so the window must have awoken
	/// before they are called.
	/// </summary>
	public static UIBank instance;

	public static StatisticTag statisticTag;

	void LoadItems(string page)
    {
		List<VirtualGood> bundles = BankBundles.list.FindAll(x => x.page.Equals(page));
		// Stopping first keeps the previous tab's coroutine from writing into the same list
		// elements while the new one runs.
		StopAllCoroutines();
		StartCoroutine(LoadItemCoroutine(bundles));
	}

	IEnumerator LoadItemCoroutine(List<VirtualGood> bundles)
    {
		// page selects the type sprite: 1 when the first bundle is the coins item, otherwise 0.
		// The prefab arrays are indexed by bundle position, so each needs at least as many entries
		// as the page has bundles.
		int i = 0; var page = bundles[i].id == Mimenia.SDK.Player.Current.Items.Coins.id ? 1 : 0;

		while (i < bundles.Count)
		{
			BankItem bi = (BankItem)items.getElement(i, true);
			bi.transform.localPosition = bi.transform.localPosition;
			GameObject itemPrefab = bundles[i].id == Mimenia.SDK.Player.Current.Items.Coins.id ? coinImageSprites[i] : gemImageSprites[i];
			int index = i;
			bi.Init(i, bundles[index], typeSprite[page], itemPrefab, badges[(byte)bundles[i].showBanner], bundles[i].price, (int)bundles[i].amount);
			++i;
			// The animation time is split evenly across bundles, e.g. four bundles each wait a
			// quarter of it.
			yield return new WaitForSeconds(WindowBase.AnimationTime / bundles.Count);
		}
		StopAllCoroutines();
	}

	private void ShowCoinItems()
    {
		gemTabButton.GetComponent<Animator>().SetTrigger("Normal");
		coinTabButton.GetComponent<Animator>().SetTrigger("Pressed");
		LoadItems("coins");
		titleText.text = Language.Get(coinLocaleKey);
	}

    private void ShowGemItems()
    {
        gemTabButton.GetComponent<Animator>().SetTrigger("Pressed");
        coinTabButton.GetComponent<Animator>().SetTrigger("Normal");
        LoadItems("gems");
        titleText.text = Language.Get(gemLocaleKey);
    }

    protected override void Awake()
    {
		instance = this;
        base.Awake();
    }

    public override void OnOpen()
    {
        closeButton.onClick.AddListener(() =>
        {
            Close();
        });
        coinTabButton.onClick.AddListener(ShowCoinItems);
        gemTabButton.onClick.AddListener(ShowGemItems);
    }

    public override void OnClose()
    {
        closeButton.onClick.RemoveAllListeners();
        coinTabButton.onClick.RemoveAllListeners();
        gemTabButton.onClick.RemoveAllListeners();
    }

	public static void ShowGem(StatisticTag pStatisticTag)
    {
		statisticTag = pStatisticTag;
		instance.gameObject.SetActive (true);
        instance.ShowGemItems();
		GUIManager.Instance.GetWindow<UIBank>().Open();
    }

	public static void ShowCoin(StatisticTag pStatisticTag)
    {
		statisticTag = pStatisticTag;
		instance.gameObject.SetActive (true);
		instance.ShowCoinItems();
        GUIManager.Instance.GetWindow<UIBank>().Open();
    }
}
