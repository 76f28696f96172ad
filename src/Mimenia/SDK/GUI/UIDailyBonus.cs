/*
 * Keeps the daily bonus streak in two PlayerPrefs values: the last day collected and the streak
 * length on that day. Days are counted as Clocks.time divided by 86400. NextDay works out which
 * streak day a collection made now would be, OnOpen shows it, and Collect pays the reward for it
 * and stores the new day and streak.
 */
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
    /// <summary>
    /// The daily bonus: once a game-clock day the player collects the reward of the day of the
    /// streak. Collecting the next day goes on with the streak; missing a day starts it again.
    /// </summary>
    public class UIDailyBonus : WindowBase
    {
        private const string DayKey = "dailybonus.day";
        private const string StreakKey = "dailybonus.streak";

        [Tooltip("Награда по дням подряд; после последнего дня список идёт сначала")]
        public List<Item> Rewards = new List<Item>();
        [Tooltip("Монет за день подряд, когда список наград пуст")]
        public int CoinsPerDay = 100;

        [SerializeField]
        private Text dayText;
        [SerializeField]
        private Button collectButton;
        [SerializeField]
        private Button closeButton;

        public static UIDailyBonus Instance
        {
            get { return GUIManager.Instance.GetWindow<UIDailyBonus>(); }
        }

        public bool IsCollected
        {
            get { return PlayerPrefs.GetInt(DayKey, -1) == Today; }
        }

        private static int Today
        {
            get { return (int)(Clocks.time / 86400); }
        }

        private static int NextDay
        {
            // Collecting yesterday with a streak of 4 makes today day 5; any older or missing
            // record restarts the streak at day 1.
            get { return PlayerPrefs.GetInt(DayKey, -1) == Today - 1 ? PlayerPrefs.GetInt(StreakKey, 0) + 1 : 1; }
        }

        protected override void Awake()
        {
            base.Awake();
            collectButton.onClick.AddListener(Collect);
            closeButton.onClick.AddListener(Close);
        }

        public override void OnOpen()
        {
            // After today's collection the stored streak is shown, since NextDay falls back to 1
            // once today is recorded.
            int day = IsCollected ? PlayerPrefs.GetInt(StreakKey, 1) : NextDay;
            dayText.text = Language.Get("daily_bonus_day", day.ToString());
            collectButton.interactable = !IsCollected;
        }

        private void Collect()
        {
            if (!IsCollected)
            {
                int day = NextDay;
                Player.Current.Items.AddItem(Reward(day), collectButton.gameObject, StatisticTag.BONUS, ProcessMethod.NoCheck);
                PlayerPrefs.SetInt(DayKey, Today);
                PlayerPrefs.SetInt(StreakKey, day);
            }
            Close();
        }

        private Item Reward(int _day)
        {
            // Rewards repeat in a cycle, so with three rewards day 5 gets Rewards[1]. Without a
            // list, the coins grow with the streak, for example 300 on day 3.
            if (Rewards.Count > 0) return Rewards[(_day - 1) % Rewards.Count];
            return new Item(ItemDatabase.instance.basicCurrencyId, CoinsPerDay * _day);
        }
    }
}
