using System;
using UnityEngine;

namespace Mimenia.SDK.Tutorial
{
    /// <summary>
    /// Play counts of the tutorials, kept in PlayerPrefs under the tutorial's name. A play counts
    /// when the tutorial runs to its end; a stopped one ends without counting.
    /// </summary>
    public static class Tutorials
    {
        public static event Action<Tutorial, int> OnEnd;

        public static bool IsPlaying(Tutorial _tutorial)
        {
            return _tutorial != null && _tutorial.IsPlaying;
        }

        public static int PlayCount(Tutorial _tutorial)
        {
            return _tutorial != null ? PlayerPrefs.GetInt(Key(_tutorial), 0) : 0;
        }

        internal static void Ended(Tutorial _tutorial, bool _completed)
        {
            int count = PlayCount(_tutorial);
            if (_completed)
            {
                count++;
                PlayerPrefs.SetInt(Key(_tutorial), count);
            }
            if (OnEnd != null) OnEnd(_tutorial, count);
        }

        private static string Key(Tutorial _tutorial)
        {
            return "tutorial." + _tutorial.name;
        }
    }
}
