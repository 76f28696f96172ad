using System;
using UnityEngine;

namespace Mimenia.SDK.Tools
{
    /// <summary>
    /// The game's clock in whole seconds. It starts at the real date when the game starts and then
    /// runs with the engine's time, so saved deadlines keep their meaning between sessions.
    /// </summary>
    public static class Clocks
    {
        private static readonly long startTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public static long time
        {
            get { return startTime + (long)Time.realtimeSinceStartup; }
        }

        /// <summary>
        /// The two largest units with letters: "1d 2h", "2h 5m", "5m 3s", "45s". Negative counts as 0.
        /// </summary>
        public static string SecToTime(long _seconds)
        {
            if (_seconds < 0)
            {
                _seconds = 0;
            }
            long days = _seconds / 86400, hours = _seconds / 3600 % 24, minutes = _seconds / 60 % 60, seconds = _seconds % 60;
            if (days > 0)
            {
                return days + "d " + hours + "h";
            }
            if (hours > 0)
            {
                return hours + "h " + minutes + "m";
            }
            if (minutes > 0)
            {
                return minutes + "m " + seconds + "s";
            }
            return seconds + "s";
        }

        public static string SecToTime(float _seconds)
        {
            return SecToTime((long)Mathf.Ceil(_seconds));
        }

        /// <summary>
        /// "hh:mm:ss", with hours counted past a day: 90061 seconds give "25:01:01".
        /// </summary>
        public static string SecToTimeWithoutLetters(long _seconds)
        {
            if (_seconds < 0)
            {
                _seconds = 0;
            }
            return string.Format("{0:00}:{1:00}:{2:00}", _seconds / 3600, _seconds / 60 % 60, _seconds % 60);
        }

        /// <summary>
        /// The next of the given hours of the day after the current hour; when none is left today,
        /// the first of them tomorrow. -1 without hours.
        /// </summary>
        public static int GetClosestHour(int[] _hours)
        {
            if (_hours == null || _hours.Length == 0)
            {
                return -1;
            }
            int now = DateTime.Now.Hour;
            int next = -1, first = -1;
            foreach (int hour in _hours)
            {
                if (hour > now && (next < 0 || hour < next))
                {
                    next = hour;
                }
                if (first < 0 || hour < first)
                {
                    first = hour;
                }
            }
            return next >= 0 ? next : first;
        }
    }
}
