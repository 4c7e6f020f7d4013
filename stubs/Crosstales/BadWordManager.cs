// Stand-in for Crosstales' Bad Word Filter, BadWordManager (plain word-list filter).
using System;
using System.IO;
using System.Linq;

namespace Crosstales.BadWord
{
    /// <summary>
    /// Finds offensive words of badwords.txt (beside this file, one a line) in a text, ignoring
    /// case. A word counts anywhere in the text, also run together with others as in "xXwordXx",
    /// so the list holds only words that do not sit inside harmless ones.
    /// </summary>
    public static class BadWordManager
    {
        private static readonly string[] Words = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Crosstales", "badwords.txt"))
            .Select(line => line.Trim())
            .Where(line => line.Length > 0)
            .ToArray();

        public static bool Contains(string text)
        {
            return !string.IsNullOrEmpty(text) && Words.Any(word => text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
