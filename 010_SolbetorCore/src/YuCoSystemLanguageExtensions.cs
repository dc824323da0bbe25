using UnityEngine;

namespace Solbetor.Core
{
    public static class YuCoSystemLanguageExtensions
    {
        /// <summary>
        /// The two-letter locale code of a system language; "en" for any other.
        /// </summary>
        public static string ExtToLocale(this SystemLanguage language)
        {
            return language == SystemLanguage.Russian ? "ru" : "en";
        }
    }
}
