/*
 * Window for the special offer chosen by SpecialOffers. It shows the amount, the old and new
 * prices, the discount and a countdown to the static SpecialOffers.offertime. Show must be used to
 * open it, because OnOpen reads myOffer. The buy button starts an in-app purchase by the good's
 * tag and closes the window. Update refreshes the countdown every 0.5 s and closes the window when
 * time runs out.
 */
using Mimenia.SDK;
using Mimenia.SDK.Bonuses;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

public class UISuperOfferInterface : WindowBase
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button buyNowButton;
    [SerializeField]
    private Text timeText;

    [SerializeField]
    private TimeSlider slider;

    [SerializeField]
    private Text saleValueText;
    [SerializeField]
    private Text oldPrice;
    [SerializeField]
    private Text newPrice;

    [SerializeField]
    private Text salePercent;

    Mimenia.SDK.IAP.OfferType myOffer;

    [Tooltip("Переключатель между валютами")]
    [SerializeField]
    private EntityModeSwitcher currencySwitcher;

    float _tm = -1;

    void BuyDiamondsNow()
    {
        // Purchase is keyed by the discounted good's tag. The window closes whether or not an
        // offer was set.
        if (myOffer != null && myOffer.myGood != null) {
            IAPWrapper.Purchase(myOffer.myGood.tag);
        } else {
            Debug.LogError("offer is null");
        }

        Close();
    }

    public void Show(Mimenia.SDK.IAP.OfferType pOffer)
    {
        myOffer = pOffer;
        Open();
    }

    public override void OnOpen()
    {
        buyNowButton.onClick.AddListener(BuyDiamondsNow);
        closeButton.onClick.AddListener(() => Close());

        // Shows the remaining seconds against the full duration. An end 900 s away with offerTime
        // 3600 shows 900 of 3600.
        slider.SetWithoutAnimation(-(int)(Clocks.time - Mimenia.SDK.IAP.SpecialOffers.offertime), myOffer.offerTime);

        saleValueText.text = myOffer.myGood.amount.ToString();
        oldPrice.text = myOffer.baseGood.price;
        newPrice.text = myOffer.myGood.price;
        salePercent.text = "-" + myOffer.sale + "%";
        // Mode 0 is used when the offered good is gems, and mode 1 for any other good.
        currencySwitcher.Mode = myOffer.myGood.id == Player.Current.Items.Gems.id ? 0 : 1;

        base.OnOpen();
    }

    public override void OnClose()
    {

        myOffer = null;
        buyNowButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();
        // On close, the main interface's offer button is pumped to draw attention back to it.
        UIMainInterface.MainInterface.SpecialOfferButton.GetComponent<EnhancedButton>().Pump();
        base.OnClose();
    }

    void Update()
    {

        if (_tm > 0)
        {

            _tm -= Time.deltaTime;
            return;
        }
        _tm = 0.5f;

        long timeRest = Mimenia.SDK.IAP.SpecialOffers.offertime - Clocks.time;

        // Remaining time is clamped at 0, and the window closes once the offer has expired.
        if (timeRest <= 0)
        {
            timeRest = 0;
            Close();
        }
        slider.Value = (int)timeRest;
    }
}
