using System;
using System.Collections.Generic;
using System.Linq;

namespace DALSALIN.Mobile.Utilities
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// A null list counts as empty here instead of throwing.
        /// </summary>
        public static bool IsNotNullAndCountNotZero<T>(this List<T> list)
        {
            return list != null && list.Count() > 0;
        }

        /// <summary>
        /// The inverse of IsNotNullAndCountNotZero, and also null-safe.
        /// </summary>
        public static bool IsNullOrCountZero<T>(this List<T> list)
        {
            return list == null || list.Count() == 0;
        }

        /// <summary>
        /// The AppResources text for this key, as the Translate markup extension gives it.
        /// </summary>
        public static string Translate(this string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
