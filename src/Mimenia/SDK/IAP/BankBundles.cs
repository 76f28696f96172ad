using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine;

namespace Mimenia.SDK.IAP
{
    /// <summary>
    /// The bundles of the bank, from the scene's data, and what the player has paid for bundles so
    /// far on this device.
    /// </summary>
    public class BankBundles : MonoBehaviour
    {
        private const string BuySumKey = "BankBundles.BuySum";

        private static BankBundles instance;
        private static readonly List<VirtualGood> none = new List<VirtualGood>();

        public List<VirtualGood> bundles = new List<VirtualGood>();

        static BankBundles()
        {
            PlayerItems.OnGlobalPurchased += OnPurchased;
        }

        public static List<VirtualGood> list
        {
            get { return instance != null ? instance.bundles : none; }
        }

        /// <summary>
        /// The sum of the prices of all paid bundles.
        /// </summary>
        public static float BuySum
        {
            get { return PlayerPrefs.GetFloat(BuySumKey, 0f); }
        }

        private void Awake()
        {
            instance = this;
        }

        public static VirtualGood getByTag(string _tag)
        {
            return list.Find(x => x.tag == _tag);
        }

        private static void OnPurchased(VirtualGood _good)
        {
            PlayerPrefs.SetFloat(BuySumKey, BuySum + _good._price);
            PlayerPrefs.Save();
        }
    }
}
