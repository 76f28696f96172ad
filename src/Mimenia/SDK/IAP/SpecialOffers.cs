/*
 * Picks, times and persists one limited-time in-app offer at a time. OfferType describes a
 * candidate: the discounted good, the full-price good it is compared with, the level and
 * payment-sum bounds, its duration and the cooldown that follows it. SpecialOffers chooses the
 * first candidate that passes the filters on player load, on level-up and from Update while a
 * cooldown value is stored. The offer's end time goes in the static offertime, and when the offer
 * ends the static timeout holds the end of its cooldown. Both statics are saved under the "offers"
 * key, and UISuperOfferInterface reads offertime for its countdown.
 */
using Mimenia.SDK;
using Mimenia.SDK.Bonuses;
using Mimenia.SDK.GUI;
using Mimenia.SDK.IAP;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.IAP
{
    [Serializable]
    public class OfferType
    {
        /// <summary>
        /// Both goods are looked up by tag on every access, so a tag that BankBundles does not know
        /// yields whatever getByTag returns for it.
        /// </summary>
        public VirtualGood myGood { get { return BankBundles.getByTag(_tag); } }
        public VirtualGood baseGood { get { return BankBundles.getByTag(_baseTag); } }
        public string _tag;
        public string _baseTag;
        public int LevelStart;
        /// <summary>
        /// Offer duration in seconds. It is added to Clocks.time in StartOffer.
        /// </summary>
        public int offerTime = 3600;
        /// <summary>
        /// Seconds added to Clocks.time when the offer stops. The default is 43200, which is 12
        /// hours.
        /// </summary>
        public long Cooldown = 12 * 3600L;

        /// <summary>
        /// When set, the player's BankBundles.BuySum must lie in minPays..maxPays, both ends
        /// inclusive. For example, with bounds 10..50 a sum of 60 skips the offer.
        /// </summary>
        public bool CheckPays;
        public int minPays;
        public int maxPays;

        /// <summary>
        /// Discount as a whole percent, rounded. A price ratio of 0.6 gives 100 - 60 = 40.
        /// </summary>
        public int sale { get {
                return Mathf.RoundToInt(100f - (myGood._price / baseGood._price)*100f);
            } }
    }

    public class SpecialOffers : MonoBehaviour
    {
        /// <summary>
        /// The chosen candidate. RefreshOffers also uses it as its loop variable, so it stays
        /// non-null only if a candidate matched.
        /// </summary>
        OfferType Offer;

        public List<OfferType> offers = new List<OfferType>();

        /// <summary>
        /// Clocks timestamp at which the cooldown ends. -1 means no cooldown is stored.
        /// </summary>
        public static long timeout = -1;

        /// <summary>
        /// Clocks timestamp at which the running offer expires. -1 means no offer is running.
        /// </summary>
        public static long offertime = -1;

        /// <summary>
        /// Seconds left before Update does its next piece of work. It is counted down with
        /// Time.deltaTime.
        /// </summary>
        float _tm = -1;

        void Start()
        {
            Player.OnLoaded += OnPlayerLoad;
            Player.OnLevelUp += LevelUp;
            PlayerItems.OnGlobalPurchased += OnGlobalPurchased;
            // Registers Save and Load with player serialization so that both static timestamps
            // survive reloads.
            PlayerData.SerializationSubscribe<JsonObject>("offers", Save, Load);

            UIMainInterface.MainInterface.SpecialOfferButton.onClick.AddListener(ShowOffer);
            ReFreshUI();
        }

        void OnDestroy()
        {
            Player.OnLevelUp -= LevelUp;
            Player.OnLoaded -= OnPlayerLoad;
            PlayerItems.OnGlobalPurchased -= OnGlobalPurchased;
            UIMainInterface.MainInterface.SpecialOfferButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Buying the offered good ends the offer early, which also starts its cooldown through
        /// StopOffer.
        /// </summary>
        private void OnGlobalPurchased(VirtualGood pGood)
        {
            if (active && pGood.Equals(Offer.myGood))
            {
                StopOffer();
            }
        }

        void OnPlayerLoad(Player pPlayer, bool pIsFirstLoad)
        {
            RefreshOffers(pPlayer.IsCurrent());
        }

        public void LevelUp(Player pPlayer)
        {
            RefreshOffers(pPlayer.IsCurrent());
        }


        void ShowOffer()
        {
            // With no active offer, the click only re-syncs the button, which hides it.
            if (active)
            {
                var wnd = GUIManager.Instance.GetWindow<UISuperOfferInterface>();
                wnd.Show(Offer);
            }
            else
            {
                ReFreshUI();
            }

        }

        void Update()
        {

            if (_tm > 0)
            {

                _tm -= Time.deltaTime;
                return;
            }

            // Expiry check. Once offertime passes, the offer is cleared and the cooldown starts.
            if (Offer != null && offertime < Clocks.time)
            {
                StopOffer();
            }

            // While the offer runs, the remaining seconds are pushed to the main interface every
            // 0.5 s. While a cooldown value is stored, a new offer is tried every 2 s. Otherwise
            // Update sleeps for 1000 s, and load or level-up events do the refreshing.
            if (active)
            {
                _tm = 0.5f;
                UIMainInterface.MainInterface.UpdateOfferTime(offertime - Clocks.time);
            }
            else if (timeout > 0)
            {
                _tm = 2;
                RefreshOffers(Player.Current.IsCurrent());
            }
            else if (timeout > Clocks.time)
            {
                _tm = Clocks.time - timeout;
            }
            else
            {
                _tm = 1000;
            }
        }

        void StopOffer()
        {
            if (Offer != null)
            {
                offertime = -1;
                // Cooldown is counted from the moment the offer stops. With the default Cooldown,
                // the next offer can start 43200 s later.
                timeout = Clocks.time + Offer.Cooldown;
                Offer = null;
            }
            ReFreshUI();
            _tm = 0.5f;
        }

        void RefreshOffers(bool pIsOn)
        {
            // Runs only when no cooldown is pending, no offer is active and the player is the
            // current one. Otherwise it just re-syncs the UI.
            if ((timeout < Clocks.time) && (!active) && (pIsOn))
            {
                var pays = BankBundles.BuySum;
                var level = Player.Current.level;
                Offer = null;
                // Order in the list is priority: the loop breaks at the first candidate that
                // passes the payment and level checks.
                for (int i = 0; i < offers.Count; i++)
                {
                    Offer = offers[i];

                    if (Offer != null && Offer.CheckPays)
                    {
                        if (pays < Offer.minPays)
                        {
                            Offer = null;
                            continue;
                        }

                        if (pays > Offer.maxPays)
                        {
                            Offer = null;
                            continue;
                        }
                    }

                    // An offer whose LevelStart is above the player's level is skipped.
                    if (Offer != null && Offer.LevelStart > level)
                    {
                        Offer = null;
                    }
                    else if (Offer != null && timeout > 0 && Clocks.time < timeout)
                    {
                        Offer = null;
                    }
                    else if (Offer != null)
                    {
                        break;
                    }
                }

                if (Offer != null)
                {
                    if (!active)
                    {
                        // Shows the offer window through the GUI queue after a delay of 5, so it
                        // does not interrupt other windows.
                        this.CallTimeout(() => 
                        {
                            GUIManager.Instance.CallInQueue(ShowOffer);
                        }, 5);
                    }
                    StartOffer(Offer);
                }
            }
            ReFreshUI();
            _tm = 0.5f;
        }

        void StartOffer(OfferType pOffer)
        {
            // An end time still in the future is kept, so an offer restored by Load resumes
            // instead of restarting. For example, a saved end 1200 s ahead stays 1200 s ahead
            // rather than resetting to offerTime.
            if (offertime < Clocks.time)
            {
                offertime = Clocks.time + pOffer.offerTime;
            }
            // Clears the cooldown, which is also what lets active return true.
            timeout = -1;
            ReFreshUI();
        }

        void ReFreshUI()
        {
            // The button is shown only while an offer is active and the active player is the
            // current one.
            UIMainInterface.MainInterface.RefreshOfferButton(active && Player.Active.IsCurrent());
        }


        /// <summary>
        /// True only while an offer is chosen, its end time has not passed and no cooldown lies in
        /// the future.
        /// </summary>
        bool active
        {
            get
            {
                if (Offer == null) return false;
                if (offertime < Clocks.time) return false;
                if (timeout > Clocks.time) return false;
                return true;
            }
        }



        /// <summary>
        /// Returns null for players other than the current one. Values of 0 or below are omitted,
        /// and Load maps any missing key back to -1.
        /// </summary>
        JsonObject Save(Player pPlayer)
        {
            JsonObject _data = null;
            if (pPlayer.IsCurrent())
            {
                _data = new JsonObject();

                if (timeout > 0)
                {
                    _data.Add("to", timeout);
                }

                if (offertime > 0)
                {
                    _data.Add("ot", offertime);
                }
            }
            return _data;
        }

        /// <summary>
        /// Restores both timestamps, or resets both to -1 when there is no data, then re-runs
        /// selection. If the saved offertime is still ahead, StartOffer keeps it.
        /// </summary>
        void Load(Player pPlayer, JsonObject _data)
        {
            if (pPlayer.IsCurrent())
            {
                if (_data == null)
                {
                    offertime = -1;
                    timeout = -1;
                }
                else
                {
                    if (_data.ContainsKey("ot"))
                    {
                        offertime = JSONHelper.Get<long>(_data, "ot");
                    }
                    else
                    {
                        offertime = -1;
                    }

                    if (_data.ContainsKey("to"))
                    {
                        timeout = JSONHelper.Get<long>(_data, "to");
                    }
                    else
                    {
                        timeout = -1;
                    }
                }

                RefreshOffers(true);
            }
        }
    }
}
