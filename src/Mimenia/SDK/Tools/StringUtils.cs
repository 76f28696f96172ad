using System;

namespace Mimenia.SDK.Tools
{
    public static class StringUtils
    {
        /// <summary>
        /// Escapes text for a link part (a mailto subject or body): spaces become %20, line breaks %0D%0A.
        /// </summary>
        public static string EscapeURL(string _text)
        {
            return string.IsNullOrEmpty(_text) ? string.Empty : Uri.EscapeDataString(_text);
        }
    }
}
