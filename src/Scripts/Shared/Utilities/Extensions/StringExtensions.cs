namespace Utilities.Extensions
{
    public static class StringExtensions
    {
        /// <summary>The text with only the first occurrence of <paramref name="search"/> replaced.</summary>
        public static string ReplaceFirst(this string text, string search, string replace)
        {
            int index = text.IndexOf(search, System.StringComparison.Ordinal);
            if (index < 0)
            {
                return text;
            }

            return text.Substring(0, index) + replace + text.Substring(index + search.Length);
        }
    }
}
