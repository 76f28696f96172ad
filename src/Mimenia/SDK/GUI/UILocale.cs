using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
    /// <summary>
    /// Puts the text of Key in the current language into the Text beside it whenever it is shown.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class UILocale : MonoBehaviour
    {
        public string Key;

        private void OnEnable()
        {
            if (!string.IsNullOrEmpty(Key)) GetComponent<Text>().text = Language.Get(Key);
        }
    }
}
