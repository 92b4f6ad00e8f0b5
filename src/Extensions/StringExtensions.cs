using System.Globalization;
using System.Linq;
using System.Text;

namespace EvnoTor.Routes.Mobile.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The text, or an empty string for null.
        /// </summary>
        public static string ToSafeString(this string text) => text ?? string.Empty;

        /// <summary>
        /// The text without accents and other combining marks: "Conceição" gives "Conceicao".
        /// </summary>
        public static string RemoveDiacritics(this string text)
        {
            var kept = text.Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark);
            return new string(kept.ToArray()).Normalize(NormalizationForm.FormC);
        }
    }
}
